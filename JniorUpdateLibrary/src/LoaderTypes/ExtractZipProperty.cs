/*
 * Uploads a zip archive to the JNIOR's temp folder through the inherited FTP transfer, then
 * unpacks it on the device with a Telnet "jar -xv" command. Finally it deletes the uploaded
 * archive. The remote folder is fixed, so only the local file and the remove-first flag come from
 * the caller.
 */
using System;
using Evraria;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using System.Text;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class ExtractZipProperty : LoadFtpProperty
    {
        int retries = 0;
        /// <summary>
        /// Each constructor allocates the one-element m_files array in the base. The four-argument
        /// form chains to this(name) so that allocation happens before its own fields are set.
        /// </summary>
        public ExtractZipProperty()
        {
            m_files = new string[1];
        }
        public ExtractZipProperty(string name)
        {
            Name = name;
            m_files = new string[1];
        }
        public ExtractZipProperty(string name, string localFile, bool removeFirst, bool useFullPath) : this(name)
        {
            _useFullPath = useFullPath;
            LocalFile = localFile;
            RemoveFirst = removeFirst;
        }
        public override string GetTypeName()
        {
            return "Extract Zip";
        }
        /// <summary>
        /// Hides the base property. Reads always return "/temp", and any assignment writes "/temp"
        /// to the base whatever value is given.
        /// </summary>
        [Category("File Transfer"), Description("Name of the Remote Folder on the JNIOR where this file will be placed"), ReadOnly(true)]
        public string RemoteFolder
        {
            get
            {
                return "/temp";
            }
            set
            {
                base.RemoteFolder = "/temp";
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
        /// <summary>
        /// A cancellation before starting returns true without uploading. Otherwise the result is
        /// the upload's result, or false if anything throws.
        /// </summary>
        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;
            bool retVal = false;
            if (this.JniorUpdate.CancellationPending)
            {
                this.JniorUpdate.ReportInformation("Cancelled");
                return true;
            }
            try
            {
                retVal = base.Execute(this.JniorUpdate);
                // A failed upload is turned into an exception so the catch logs it, reports it
                // through ReportError and returns false, and no extraction is tried.
                if (!retVal)
                    throw new Exception("Failed to upload Zip file");
                this.JniorUpdate.ReportInformation("Extract Zip File");
                // Extraction runs before removal, so the archive is deleted only after jar has
                // been given it. These Telnet replies are not checked.
                this.JniorUpdate.Telnet.SendCommand("jar -xv temp/" + RemoteFile);
                this.JniorUpdate.ReportInformation("Clean up Zip File");
                this.JniorUpdate.Telnet.SendCommand("rm temp/" + RemoteFile);
                this.JniorUpdate.ReportInformation("Extraction of " + RemoteFile + " successful");
            }
            catch (Exception e)
            {
                FileLogger.Error(this.JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(e));
                this.JniorUpdate.ReportError(e.Message);
                return false;
            }
            return retVal;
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
            return "Extract Zip: Local File=" + LocalFile + ", URI=" + GetURI(null);
        }
        public override void Validating(CancelEventArgs e)
        {
        }
    }
}
