/*
 * Deletes files that match a name pattern from one folder on a JNIOR, using Telnet commands on the
 * session held by the JniorUpdate passed to Execute. Execute changes to the root and then into
 * RemoteFolder. It lists the folder and parses the listing with TelnetFileInfo.GetFileInfo. It
 * then tests each entry's path against RemoteFile, where '*' matches any run of characters, and
 * runs rm on each match. Progress and failures go to the JniorUpdate's information reports and to
 * FileLogger. Other steps can create and run an instance directly, as LoadDevicesFile does.
 */
using System;
using Evraria;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class DeleteFileProperty : LoadProperty
    {
        private string _directory;
        private string remoteFile;
        #region Constructors
        public DeleteFileProperty()
        {
        }
        public DeleteFileProperty(string name)
        {
            Name = name;
        }
        /// <summary>
        /// Assigning through the RemoteFolder property, not the field, makes the trailing-slash
        /// rule apply to values given here too.
        /// </summary>
        public DeleteFileProperty(string name, string directory)
        {
            Name = name;
            RemoteFolder = directory;
        }
        #endregion Constructors
        #region Properties
        [Category("File Transfer"), Description("Location of the Remote File to Delete.")]
        public string RemoteFolder
        {
            get
            {
                return _directory;
            }
            // Always stores the folder with a trailing slash, so "flash" becomes "flash/" and "/"
            // stays "/"; the delete loop and GetURI depend on that ending.
            set
            {
                _directory = value;
                if (!_directory.EndsWith("/"))
                {
                    _directory += "/";
                }
            }
        }
        [Category("File Transfer"), Description("Name of the remote file to delete")]
        public string RemoteFile
        {
            get
            {
                return remoteFile;
            }
            set
            {
                remoteFile = value;
            }
        }
        #endregion Properties
        #region JaniorLoadProperty Methods
        public override string GetTypeName()
        {
            return "Delete Remote File";
        }
        /// <summary>
        /// Returns true if the folder was entered and the listing was processed, even when nothing
        /// matched. A cancellation seen before starting also returns true. It returns false for a
        /// missing folder, a cancellation inside the loop or any exception.
        /// </summary>
        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;
            string URI = GetURI(this.JniorUpdate.IPAddress.ToString());
            if (this.JniorUpdate.CancellationPending)
            {
                this.JniorUpdate.ReportInformation("Cancelled");
                return true;
            }
            try
            {
                this.JniorUpdate.ReportInformation("Deleting " + RemoteFolder + RemoteFile);
                // Changing to the root first means a relative RemoteFolder such as "flash/" is
                // resolved from "/", not from wherever an earlier step left the session.
                this.JniorUpdate.Telnet.SendCommand("cd /");
                var readDirResponse = this.JniorUpdate.Telnet.SendCommand("cd " + RemoteFolder);
                // This is a case-insensitive text match on the device's reply. A missing folder
                // returns false without any information report.
                if (readDirResponse.ToLower().Contains("does not exist"))
                {
                    return false;
                }
                var listResponse = this.JniorUpdate.Telnet.SendCommand("ls");
                var fileInfo = TelnetFileInfo.GetFileInfo(listResponse);
                // If the listing cannot be parsed, the loop is skipped, but the step still logs
                // and reports completion.
                if (fileInfo != null)
                {
                    var matchFound = false;
                    foreach (var file in fileInfo)
                    {
                        if (this.JniorUpdate.CancellationPending)
                        {
                            return false;
                        }
                        // For example, with RemoteFolder "/" and an entry "device1.csv", the path
                        // is "//device1.csv". Trimming slashes gives "device1.csv", and the
                        // replace step then leaves it unchanged.
                        string currentFile = RemoteFolder + "/" + file.Name;
                        if (!RemoteFile.StartsWith("/"))
                        {
                            currentFile = currentFile.Trim(new char[] { '/' });
                        }
                        currentFile = currentFile.Replace("//", "/");
                        // Regex.Escape turns '*' into "\*", which is then widened to ".*". For
                        // example, "device*.csv" becomes "(^|/)device.*\.csv$". The match must run
                        // to the end of the path and start at a path boundary.
                        var regexTmp = "(^|/)" + Regex.Escape(RemoteFile).Replace("\\*", ".*") + "$";
                        var regex = new Regex(regexTmp);
                        if (regex.IsMatch(currentFile))
                        {
                            // The bare name is used because the session is already inside the
                            // folder. Every matching entry is removed, not only the first.
                            var result = this.JniorUpdate.Telnet.SendCommand("rm " + file.Name);
                            this.JniorUpdate.ReportInformation("Deleted " + currentFile);
                            matchFound = true;
                        }
                    }
                    if (!matchFound)
                    {
                        this.JniorUpdate.ReportInformation("No matches found for " + RemoteFile);
                    }
                }
                FileLogger.Info(this.JniorUpdate.IPAddress.ToString(), "Ftp Delete Done");
                if (this.JniorUpdate.CancellationPending)
                {
                    this.JniorUpdate.ReportInformation("Cancelled");
                }
                else
                {
                    this.JniorUpdate.ReportInformation("Deletion Complete");
                }
            }
            catch (Exception e)
            {
                FileLogger.Error(this.JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(e));
                this.JniorUpdate.ReportInformation(e.Message);
                return false;
            }
            return true;
        }
        public string GetURI(string ipAddress)
        {
            string URI = RemoteFolder;
            if (URI == null)
                URI = String.Empty;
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
            return "Delete File: " + RemoteFile;
        }
        /// <summary>
        /// No checks are done while editing, and Verify always reports success.
        /// </summary>
        public override void Validating(CancelEventArgs e)
        {
        }
        public override bool Verify(JniorUpdate jniorUpdate)
        {
            return true;
        }
        #endregion JaniorLoadProperty Methods
    }
}
