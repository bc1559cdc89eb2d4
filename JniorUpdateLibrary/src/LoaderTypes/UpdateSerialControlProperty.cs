using System;
using System.IO;
using System.ComponentModel;
using Evraria;

namespace JniorUpdateLibrary.LoaderTypes
{
    /// <summary>
    /// This class provides the settings for updating Serial Control.  Specifically, it
    /// reads the version of the Serial Control file and sends it to the unit via FTP.
    /// </summary>
    public class UpdateSerialControlProperty : LoadFtpProperty
    {
        /// <summary>
        /// Constructor for the UpdateSerialControlProperty class.
        /// </summary>
        public UpdateSerialControlProperty()
            :
            base()
        {
        }

        public UpdateSerialControlProperty(string name)
            :
            base()
        {
            Name = name;
        }

        /// <summary>
        /// Constructor for the UpdateSerialControlProperty class.
        /// </summary>
        public UpdateSerialControlProperty(string name,
            string localFile, string remoteFolder, bool removeFirst, string version)
            :
            this(name)
        {
            this.LocalFile = localFile;
            FileInfo fi = new FileInfo(localFile);
            this.Version = this.readUpdateVersion(fi.FullName);
        }

        /// <summary>
        /// This method returns the friendly type name of this
        /// loader property.
        /// </summary>
        /// <returns>Returns the friendly type name of this loader property.</returns>
        public override string GetTypeName()
        {
            return "Update Serial Control";
        }

        public override bool RequiresJniorConnection()
        {
            return true;
        }

        /// <summary>
        /// Registry Key where the Application Version is located
        /// </summary>
        [CategoryAttribute("Version"), DescriptionAttribute("Registry Key where the Application Version is located"),
        ReadOnlyAttribute(true)]
        public override string VersionLocation
        {
            get { return "AppData/SerialControl/Version"; }
            set { }
        }

        /// <summary>
        /// Name of the Remote Folder where the selected file will be placed
        /// </summary>
        [CategoryAttribute("File Transfer"), DescriptionAttribute("Name of the Remote Folder where the selected file will be placed"),
        ReadOnlyAttribute(true)]
        public new string RemoteFolder
        {
            get { return "/flash"; }
            set { base.RemoteFolder = "/flash"; }
        }

        /// <summary>
        /// Name of the remote file.
        /// </summary>
        [CategoryAttribute("File Transfer"), DescriptionAttribute("Name of the File on the JNIOR"),
        ReadOnlyAttribute(true)]
        public new string RemoteFile
        {
            get { return "serialcontrol.jnior"; }
            set { base.RemoteFile = "serialcontrol.jnior"; }
        }

        /// <summary>
        /// Whether the file will be deleted before the new one is transfered.  This is
        /// important when moving files to the /flash directory.
        /// </summary>
        [CategoryAttribute("File Transfer"), DescriptionAttribute("Whether the file will be deleted before the new one is transfered.  This is important when moving files to the /flash directory."),
        ReadOnlyAttribute(true)]
        public new bool RemoveFirst
        {
            get { return true; }
            set { base.RemoveFirst = true; }
        }

        private string readUpdateVersion(string filename)
        {
            try
            {

                BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read));
                if (br != null)
                {
                    byte[] buf = new byte[4096];
                    int len;
                    string version = "";
                    while ((len = br.Read(buf, 2048, 2048)) > 0 && version == "")
                    {
                        for (int i = 3838 - 1800; i < 4086; i++)
                        {
                            if (buf[i] == '.' && buf[i + 1] == '/' && buf[i + 2] == '*' && buf[i + 3] == '+' && buf[i + 4] == '+' && buf[i + 5] == '*' && buf[i + 6] == '/')
                            {
                                while ((buf[i - 1] >= '0' && buf[i - 1] <= '9') || buf[i - 1] == '.') i--;
                                char[] nbuf = new char[32];
                                int n = 0;
                                while ((buf[i] >= '0' && buf[i] <= '9') || buf[i] == '.' || buf[i] == '/' || buf[i] == '*' || buf[i] == '+')
                                {
                                    if ((buf[i] != '/') && (buf[i] != '*') && (buf[i] != '+')) nbuf[n++] = (char)buf[i];
                                    i++;
                                }
                                nbuf[n] = '\0';
                                version = new string(nbuf, 0, n);
                                break;
                            }
                        }
                        Array.Copy(buf, 2048, buf, 0, 2048);
                    }

                    br.Close();

                    return version;
                }
            }
            catch (Exception ex)
            {
                FileLogger.Error(JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(ex));
            }
            return "";

        }

        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;
            bool ret = base.Execute(this.JniorUpdate);
            this.JniorUpdate._rebootNeeded |= ret;
            return ret;
        }

        /// <summary>
        /// This method returns the string representation of the UpdateSerialControlProperty type.
        /// This should only be the parameters that are needed to execute.  Invalid parameters
        /// should be calculated elsewhere.
        /// </summary>
        /// <returns>Returns the string representation of this loader property.</returns>
        public override string ToString()
        {
            return base.ToString() + ", version=" + _version;
        }
    }

}
