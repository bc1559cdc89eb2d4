/*
 * Replaces the device CSV files in the JNIOR's root folder. A DeleteFileProperty first removes
 * every "device*.csv" there, and then the inherited FTP transfer uploads the local file.
 * Exceptions from either phase are logged and the whole Execute is retried by recursion, up to a
 * fixed number of times.
 */
using System;
using Evraria;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class LoadDevicesFile : LoadFtpProperty
    {
        int m_retries = 0;
        public LoadDevicesFile()
        {
            m_files = new string[1];
        }
        public LoadDevicesFile(string name)
        {
            Name = name;
            m_files = new string[1];
        }
        public LoadDevicesFile(string name, string localFile, bool removeFirst, bool useFullPath) : this(name)
        {
            _useFullPath = useFullPath;
            LocalFile = localFile;
            RemoveFirst = removeFirst;
        }
        public override string GetTypeName()
        {
            return "Transfer Devices File";
        }
        /// <summary>
        /// The folder is always "/", and assignments are ignored, so callers cannot redirect the
        /// upload.
        /// </summary>
        [Category("File Transfer"), Description("Name of the Remote Folder on the JNIOR where this file will be placed")]
        public string RemoteFolder
        {
            get
            {
                return "/";
            }
            set
            {
            }
        }
        [Category("File Transfer"), Description("Whether the file will be deleted before the new one is transfered.  This is important when moving files to the /flash directory."), ReadOnly(true)]
        public bool RemoveFirst
        {
            get
            {
                return base.RemoveFirst;
            }
            set
            {
                base.RemoveFirst = value;
            }
        }
        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;
            if (this.JniorUpdate.CancellationPending)
            {
                this.JniorUpdate.ReportInformation("Cancelled");
                return true;
            }
            try
            {
                // Deletion runs before the upload. A "does not exist" reply or an exception caught
                // inside the delete step comes back as false and ends this step without a retry.
                DeleteFileProperty prop = new DeleteFileProperty("Remove Existing Device Files", "/");
                prop.RemoteFile = "device*.csv";
                bool created = prop.Execute(jniorUpdate);
                if (!created)
                {
                    return false;
                }
                return base.Execute(this.JniorUpdate);
            }
            catch (Exception e)
            {
                FileLogger.Error(this.JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(e));
                // m_retries is tested and then incremented, and it is never reset. Failures at
                // counts 0, 1 and 2 each retry, and the fourth failure reports an error and
                // returns false. The count is shared by every Execute call on this instance.
                if (m_retries++ < 3)
                {
                    this.JniorUpdate.ReportInformation("Trying Again: " + e.Message);
                    return Execute(this.JniorUpdate);
                }
                else
                {
                    this.JniorUpdate.ReportError(e.Message);
                }
            }
            return false;
        }
        public string GetURI(string ipAddress)
        {
            string URI = RemoteFolder + "/" + RemoteFile;
            URI = URI.Replace("//", "/");
            if (ipAddress != null)
            {
                URI = ipAddress + "/" + URI;
                URI = URI.Replace("//", "/");
                URI = "ftp://" + URI;
            }
            return URI;
        }
        public override string ToString()
        {
            return "File Transfer: Local File=" + LocalFile + ", URI=" + GetURI(null) + ", Remove First=" + RemoveFirst.ToString();
        }
        public override void Validating(CancelEventArgs e)
        {
        }
    }
}
