/*
 * Keeps the upload tab's list of local files and its upload history, stored as Upload.json in
 * Constants.FILES_FOLDER. LoadConfig fills both lists from that file. The Add methods each append
 * one entry and then rewrite the whole file through SaveConfig. UpdateView subscribers are
 * notified after a successful load and after every add, whether or not the save succeeded. History
 * is capped at 250 entries, with the oldest dropped first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

 
using Newtonsoft.Json.Linq;

namespace JniorSupportTool
{
    public class UploadTabModel
    {
        public event EventHandler UpdateView=null;
        public List<LocalObject> LocalObjects=new List<LocalObject>();
        public List<HistoryObject> HistoryObjects=new List<HistoryObject>();

        /// <summary>
        /// Appends to the existing lists rather than replacing them, so a second call duplicates
        /// entries. A missing file, malformed JSON, or a history entry without Date, FullName,
        /// RemoteHost or RemoteFolder throws. The exception is only printed, any entries read
        /// before it stay in the lists, and UpdateView is not raised.
        /// </summary>
        public void LoadConfig()
        {
            try
            {
                String json=File.ReadAllText(Path.Combine(Constants.FILES_FOLDER,"Upload.json"));
                JObject jObj=JObject.Parse(json);

                if (jObj["LocalObjects"]!=null)
                {
                    foreach(JObject obj in jObj["LocalObjects"])
                    {
                        LocalObject localObject=new LocalObject(obj["Name"].ToString());
                        LocalObjects.Add(localObject);
                    }
                }
                if (jObj["HistoryObjects"]!=null)
                {
                    foreach(JObject obj in jObj["HistoryObjects"])
                    {
                        HistoryObject historyObject=new HistoryObject();
                        historyObject.Date=obj["Date"].ToString();
                        historyObject.FullName=obj["FullName"].ToString();
                        // Size may be absent or empty, in which case it is left unset. A value
                        // outside int range makes int.Parse throw, which ends the load.
                        if (obj["Size"]!=null && !String.IsNullOrEmpty(obj["Size"].ToString()))
                        {
                            historyObject.Size=int.Parse(obj["Size"].ToString());
                        }
                        if (obj["Version"]!=null)
                        {
                            historyObject.Version=obj["Version"].ToString();
                        }
                        historyObject.RemoteHost=obj["RemoteHost"].ToString();
                        historyObject.RemoteFolder=obj["RemoteFolder"].ToString();
                            

                        HistoryObjects.Add(historyObject);
                    }
                }
                if (UpdateView!=null)UpdateView(this,new EventArgs());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Overwrites the file with both lists in full. It has no catch, so I/O errors reach the
        /// caller.
        /// </summary>
        public void SaveConfig()
        {
            JObject jObj=new JObject();

            JArray jArray=new JArray();
            foreach(LocalObject obj in LocalObjects)
            {
                jArray.Add(obj.GetJson());
            }
            jObj["LocalObjects"]=jArray;

            JArray jHistArray=new JArray();
            foreach(HistoryObject obj in HistoryObjects)
            {
                jHistArray.Add(obj.GetJson());
            }
            jObj["HistoryObjects"]=jHistArray;

            File.WriteAllText(Path.Combine(Constants.FILES_FOLDER,"Upload.json"),jObj.ToString());
        }


        public void AddLocalObject(string fullName)
        {
            try
            {
                LocalObject localObject=new LocalObject(fullName);
                LocalObjects.Add(localObject);
                SaveConfig();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            // This is raised outside the try, so the view refreshes even when saving failed, and
            // the new entry stays in memory.
            if (UpdateView!=null)UpdateView(this,new EventArgs());
        }
        public void AddHistoryObject(string date,string fullName,long size, string version, string remoteHost,string remoteFolder)
        {
            try
            {
                HistoryObject historyObject=new HistoryObject();
                historyObject.Date=date;
                historyObject.FullName=fullName;
                historyObject.Size=size;
                historyObject.Version=version;
                historyObject.RemoteHost=remoteHost;
                historyObject.RemoteFolder=remoteFolder;
                HistoryObjects.Add(historyObject);
                //Don't let file go too big
                while (HistoryObjects.Count>250)
                {
                    HistoryObjects.RemoveAt(0);
                }
                SaveConfig();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            if (UpdateView!=null)UpdateView(this,new EventArgs());

        }
    }
}
