/*
 * Downloads the device files that match wildcard patterns into local temp files so they are kept.
 * Execute first works out the folders named in the patterns, lists each one over telnet, and
 * matches every file in it against every pattern. It then fetches each match by FTP with the
 * update's credentials. Each finished download is recorded in TempFiles as remote path to temp
 * file name; this map exists only at run time and is not saved with the project.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using JniorUpdateLibrary.FTP;


namespace JniorUpdateLibrary.LoaderTypes
{
    public class PreserveFilesProperty : LoadProperty
    {
        [Category("Files"),
        Description("Location of the Remote File to Delete."),
        TypeConverter(typeof(StringArrayConverter)),
        Editor(typeof(MultiLineEditor), typeof(System.Drawing.Design.UITypeEditor))]
        string[] _remotefiles;
        public string[] RemoteFiles
        {
            get { return _remotefiles; }
            set { _remotefiles = value; }
        }

        [XmlIgnore, Browsable(false)]
        public Dictionary<string, string> TempFiles
        {
            get { return _tempFiles; }
        }
        Dictionary<string, string> _tempFiles = new Dictionary<string, string>();

        public PreserveFilesProperty()
        {
        }
        public PreserveFilesProperty(string name)
        {
            Name = name;
        }

        public override string GetTypeName()
        {
            return "Preserve Files";
        }

        public override bool Verify(JniorUpdate jniorUpdate)
        {
            return true;
        }

        public override void Validating(CancelEventArgs e)
        {
        }

        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;

            try
            {
                List<string> fileList = new List<string>();
                List<string> dirList = GetDirectoriesUsed(_remotefiles);
                foreach (string dir in dirList)
                {
                    // Each folder is entered starting from the root, because cd / is sent first,
                    // so the previously entered folder never affects a relative path. Folders the
                    // device says do not exist are skipped.
                    JniorUpdate.ReportInformation("Checking " + dir);
                    if (ShouldCancel()) return false;
                    // Reset
                    JniorUpdate.Telnet.SendCommand("cd /");

                    // Go to directory
                    string resp = JniorUpdate.Telnet.SendCommand("cd " + dir);

                    // skip directory if it doesnt exist
                    if (resp.ToLower().Contains("does not exist"))
                    {
                        continue;
                    }

                    // Get File List
                    string list = JniorUpdate.Telnet.SendCommand("ls -l").Trim(new char[] { '\r', '\n' });

                    // Parse into array
                    TelnetFileInfo[] files = TelnetFileInfo.GetFileInfo(list);
                    if (files == null)
                    {
                        // Empty Directory
                        continue;
                    }
                    // Every pattern is tried against every file in this folder; a file that
                    // matches two patterns is added once.
                    foreach (string pattern in RemoteFiles)
                    {
                        foreach (TelnetFileInfo file in files)
                        {
                            if (file.IsDirectory) continue;
                            if (ShouldCancel()) return false;

                            // determine permanent path
                            string fullname = dir + "/" + file.Name;
                            if (!pattern.StartsWith("/")) fullname = fullname.Trim(new char[] { '/' });

                            // Only '*' is translated, into .*; other characters keep their regex
                            // meaning, so the dot in *.json matches any character. The anchors
                            // mean the pattern must cover the whole path.
                            string regexMatchData = "^" + pattern.Replace("*", ".*") + "$";
                            Regex Rx = new Regex(regexMatchData);

                            if (!Rx.IsMatch(fullname) || fileList.Contains(fullname)) continue;

                            fileList.Add(fullname);
                            JniorUpdate.ReportInformation("Adding " + fullname + " to our list to be downloaded");
                        }
                    }
                }

                // go thru file list and download the files
                foreach (string filename in fileList)
                {
                    FtpFileInfo fileInfo = new FtpFileInfo();
                    // Splits the path at its last '/', so /flash/cfg.json gives parent /flash/ and
                    // name cfg.json.
                    fileInfo.ParentDirectory = filename.Substring(0, filename.LastIndexOf('/') + 1);
                    fileInfo.Name = filename.Substring(filename.LastIndexOf('/') + 1);
                    FtpDownload download = new FtpDownload(jniorUpdate.IPAddress.ToString(), fileInfo);
                    download.Credentials = jniorUpdate.Credentials;
                    download.ProgressChanged += new ProgressChangedEventHandler(download_ProgressChanged);
                    // The download runs asynchronously. Polling IsBusy every 500 ms holds this
                    // step until the download ends, while the progress handler can still cancel
                    // it.
                    download.Download();
                    while (download.IsBusy)
                        System.Threading.Thread.Sleep(500);
                    // Only complete downloads are recorded; the temp file of an incomplete
                    // download is deleted.
                    if (download.Complete)
                    {
                        _tempFiles[filename] = download.TempFileName;
                    }
                    else
                    {
                        if (File.Exists(download.TempFileName))
                            File.Delete(download.TempFileName);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on each progress report. It cancels the transfer when the user has cancelled the
        /// update, then reports the state, the file name and the percentage.
        /// </summary>
        private void download_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            FtpDownload download = (FtpDownload)sender;

            if (this.JniorUpdate.CancellationPending) download.CancelAsync();

            JniorUpdate.ReportInformation(e.UserState.ToString() + ": " +
                    download.GetFileInfo().Name + " - " + e.ProgressPercentage + "%");
        }

        /// <summary>
        /// Returns the folder part of each pattern, with duplicates dropped in first-seen order. A
        /// pattern with no '/', or with only a leading one, gives the empty string, so a.txt and
        /// /a.txt both give "".
        /// </summary>
        List<string> GetDirectoriesUsed(string[] remoteFiles)
        {
            List<string> dirList = new List<string>();
            foreach (string s in remoteFiles)
            {
                int index = Math.Max(0, s.LastIndexOf('/'));
                string dir = s.Substring(0, index);
                if (!dirList.Contains(dir))
                {
                    dirList.Add(dir);
                }
            }
            return dirList;
        }
    }
}
