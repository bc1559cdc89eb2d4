/*
 * Creates a folder on the device by sending mkdir over telnet, and can describe that folder as an
 * FTP URI. The folder path is normalised when it is set. Execute reports the device's reply
 * without checking it, so the step only fails when it is cancelled.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Diagnostics;
using JniorUpdateLibrary.FTP;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class MkDirFtpProperty : LoadProperty
    {
        string _directory;

        public MkDirFtpProperty()
        {
        }

        public MkDirFtpProperty(string name)
        {
            Name = name;
        }

        public MkDirFtpProperty(string name, string directory)
            : this(name)
        {
            RemoteFolder = directory;
        }

        public override string GetTypeName()
        {
            return "Make Remote Directory";
        }

        [Category("File Transfer"),
        Description("Name of the Remote Folder to Create.")]
        public string RemoteFolder
        {
            get { return _directory; }
            set
            {
                // Drops one trailing slash, so "/flash/www/" is stored as "/flash/www".
                _directory = value;
                if (_directory.EndsWith("/"))
                {
                    _directory = _directory.Substring(0, _directory.Length - 1);
                }
            }
        }

        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;

            if (ShouldCancel()) return(false);

			JniorUpdate.Telnet.Send("mkdir " + RemoteFolder + "\r\n");


			StringBuilder sb = new StringBuilder();
			// The reply up to the prompt is logged at verbose level only; an error message in it
			// does not change the result.
			if (JniorUpdate.Telnet.ScanToPrompt(">", sb))
			{
				JniorUpdate.ReportInformation(sb.ToString(), SourceLevels.Verbose);
			}

            return true;
        }

        public string GetURI(string ipAddress)
        {
            string remote_path = RemoteFolder;

            if (remote_path == null) remote_path = string.Empty;
            remote_path = remote_path.Replace("//", "/");

            if (ipAddress != null)
            {
                remote_path = ipAddress + "/" + remote_path;

                remote_path = remote_path.Replace("//", "/");
                remote_path = "ftp://" + remote_path;
            }

            return remote_path;
        }

        public override string ToString()
        {
            return "Make Remote Folder: URI=" + GetURI(null);
        }

        public override void Validating(CancelEventArgs e)
        {
        }

        public override bool Verify(JniorUpdate jniorUpdate)
        {
            return true;
        }
    }
}
