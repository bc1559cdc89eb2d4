/*
 * Uploads one macro file to a JNIOR's root folder as a loader step. Execute first deletes every
 * remote file matching macro*.csv in "/" through a DeleteFileProperty, and only if that succeeds
 * runs the inherited LoadFtpProperty transfer. The remote folder is fixed at "/", so GetURI and
 * ToString always build paths from the root.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;
using Evraria;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class LoadMacroFile : LoadFtpProperty
    {
        int retries = 0;

        //===================================================================================
        public LoadMacroFile()
            : base()
        {
            // A single slot, because this step transfers exactly one file.
            m_files = new string[1];
        }

        //===================================================================================
        public LoadMacroFile(string name)
        {
            Name = name;
            m_files = new string[1];

        }

        //===================================================================================
        public LoadMacroFile(string name, string localFile, bool removeFirst, bool useFullPath)
            : this(name)
        {
            _useFullPath = useFullPath;
            LocalFile = localFile;
            RemoveFirst = removeFirst;
        }

        public override string GetTypeName()
        {
            return "Transfer Macro File";
        }

        [CategoryAttribute("File Transfer"), DescriptionAttribute("Name of the Remote Folder on the JNIOR where this file will be placed")]
        public String RemoteFolder
        {
            // The setter is empty, so any assigned folder is discarded and the root is always
            // used.
            get { return "/"; }
            set
            {
            }
        }

        [CategoryAttribute("File Transfer"),
        DescriptionAttribute("Whether the file will be deleted before the new one is transfered.  This is important when moving files to the /flash directory."),
        ReadOnly(true)]
        public new bool RemoveFirst
        {
            get { return base.RemoveFirst; }
            set
            {
                base.RemoveFirst = value;
            }
        }

        public override bool Execute(JniorUpdate jniorUpdate)
        {
            JniorUpdate = jniorUpdate;
            bool success = false;

            // Cancellation returns true, the same result as a successful run.
            if (JniorUpdate.CancellationPending)
            {
                JniorUpdate.ReportInformation("Cancelled");
                return true;
            }

            try
            {
                DeleteFileProperty deleteProperty = new DeleteFileProperty("Remove Existing Macro Files", "/");
                deleteProperty.RemoteFile = "macro*.csv";
                // If the old macro files cannot be removed, the upload is skipped and the step
                // fails.
                if (!deleteProperty.Execute(jniorUpdate))
                {
                    return false;
                }

                success = base.Execute(JniorUpdate);
            }
            catch (Exception ex)
            {
                // Exceptions are logged under the device address, reported by message, and turned
                // into a false result.
                FileLogger.Error(JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(ex));
                JniorUpdate.ReportError(ex.Message);
                return false;
            }
            return success;

        }

        public string GetURI(string ipAddress)
        {
            string URI = RemoteFolder + "/" + RemoteFile;

            URI = URI.Replace("//", "/");

            // A null address yields only the path, as used by ToString.
            if (ipAddress != null)
            {
                URI = ipAddress + "/" + URI;
                URI = URI.Replace("//", "/");
                URI = @"ftp://" + URI;
            }

            return URI;
        }

        public override string ToString()
        {
            return "File Transfer: Local File=" + LocalFile + ", URI=" + GetURI(null) + ", Remove First=" + RemoveFirst.ToString();
        }

        /// <summary>
        /// Empty, so validation never cancels.
        /// </summary>
        public override void Validating(CancelEventArgs e)
        {
        }
    }

}
