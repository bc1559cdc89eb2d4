/*
 * Transfers a buffer.jnior application file to /flash on the device, removing the old file first,
 * and records the version found inside the local file. The folder, file name and remove flag are
 * fixed: their getters return constants, and their setters store those constants in the base
 * properties whatever value is given. The base Execute performs the transfer. This class adds the
 * version scan and marks the update as needing a reboot after a successful transfer.
 */
using System;
using System.IO;
using Evraria;
using System.ComponentModel;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class UpdateBufferProperty : LoadFtpProperty
    {
        public UpdateBufferProperty()
        {
        }

        public UpdateBufferProperty(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Only the name and local file are taken from the arguments; Version is read from the
        /// file's content.
        /// </summary>
        public UpdateBufferProperty(string name, string localFile, string remoteFolder, bool removeFirst, string version)
            : this(name)
        {
            this.LocalFile = localFile;
            FileInfo fi = new FileInfo(localFile);
            this.Version = this.readUpdateVersion(fi.FullName);
        }

        public override string GetTypeName()
        {
            return "Update Buffer.JNIOR";
        }

        public override bool RequiresJniorConnection()
        {
            return true;
        }

        [Category("Version")]
        [ReadOnly(true)]
        [Description("Registry Key where the Application Version is located")]
        public override string VersionLocation
        {
            get { return "AppData/Buffer/Version"; }
            set { }
        }

        [Category("File Transfer")]
        [ReadOnly(true)]
        [Description("Name of the Remote Folder where the selected file will be placed")]
        public string RemoteFolder
        {
            get
            {
                return "/flash";
            }
            // The setter discards the given value and stores the fixed folder in the base property
            // instead.
            set
            {
                base.RemoteFolder = "/flash";
            }
        }

        [Category("File Transfer")]
        [ReadOnly(true)]
        [Description("Name of the File on the JNIOR")]
        public string RemoteFile
        {
            get
            {
                return "buffer.jnior";
            }
            set
            {
                base.RemoteFile = "buffer.jnior";
            }
        }

        [Category("File Transfer")]
        [ReadOnly(true)]
        [Description("Whether the file will be deleted before the new one is transfered.  This is important when moving files to the /flash directory.")]
        public bool RemoveFirst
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
                    byte[] buffer = new byte[4096];
                    int byteCount;
                    string version = "";
                    while ((byteCount = br.Read(buffer, 2048, 2048)) > 0 && version == "")
                    {
                        for (int i = 2038; i < 4086; i++)
                        {
                            if (buffer[i] == '.' && buffer[i + 1] == '/' && buffer[i + 2] == '*' && buffer[i + 3] == '+' && buffer[i + 4] == '+' && buffer[i + 5] == '*' && buffer[i + 6] == '/')
                            {
                                // spool back to the start of the number
                                while ((buffer[i - 1] >= '0' && buffer[i - 1] <= '9') || buffer[i - 1] == '.')
                                    i--;
                                char[] chars = new char[32];
                                int length = 0;
                                while ((buffer[i] >= '0' && buffer[i] <= '9') || buffer[i] == '.' || buffer[i] == '/' || buffer[i] == '*' || buffer[i] == '+')
                                {
                                    if (buffer[i] != '/' && buffer[i] != '*' && buffer[i] != '+')
                                        chars[length++] = (char)buffer[i];
                                    i++;
                                }
                                chars[length] = '\0';
                                version = new string(chars, 0, length);
                                break;
                            }
                        }
                        // The current chunk moves to the lower half so the next read can fill the
                        // upper half. The break above only leaves the for loop; the while
                        // condition then reads once more before it sees that version is set.
                        Array.Copy(buffer, 2048, buffer, 0, 2048);
                    }
                    br.Close();
                    return version;
                }
            }
            catch (Exception e)
            {
                Evraria.FileLogger.Error(this.JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(e));
            }
            return "";
        }


        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;
            // The base transfer result is returned unchanged and also ORed into the update's
            // _rebootNeeded. A successful transfer therefore marks a reboot as pending, while a
            // failed one leaves any earlier flag as it was.
            bool rebootNeeded = base.Execute(this.JniorUpdate);
            this.JniorUpdate._rebootNeeded |= rebootNeeded;
            return rebootNeeded;
        }
        public override string ToString()
        {
            // Adds the stored version to the base description.
            return base.ToString() + ", version=" + this._version;
        }
    }
}
