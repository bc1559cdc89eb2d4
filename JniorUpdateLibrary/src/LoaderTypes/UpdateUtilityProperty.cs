/*
 * Defines an update step that puts a utility file at a fixed place in the device's flash and
 * records the version found inside the local copy of that file. The folder, the file name and
 * delete-before-copy are fixed: each getter returns a constant, and each setter ignores its
 * argument and writes that constant into the base class. The version is read once, when the full
 * constructor runs, by scanning the local file's bytes for a marker. Execute lets the base FTP
 * step do the transfer, then marks the device for a reboot if it succeeded.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using JniorUpdateLibrary.FTP;
using Evraria;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class UpdateUtilityProperty : LoadFtpProperty
    {
        public UpdateUtilityProperty() :
            base()
        {
        }

        public UpdateUtilityProperty(string name) :
            base()
        {
            this.Name = name;
        }

        public UpdateUtilityProperty(string name, string localFile, string remoteFolder, bool removeFirst, string version) :
            this(name)
        {
            this.LocalFile = localFile;
            // The file is read where the given path points, as JniorUpdate is not set yet.
            FileInfo localFileInfo = new FileInfo(localFile);
            this.Version = readUpdateVersion(localFileInfo.FullName);
        }

        public override string GetTypeName()
        {
            return "Update Utility Usage Monitor";
        }

        public override bool RequiresJniorConnection()
        {
            return true;
        }

        [Category("Version")]
        [Description("Registry Key where the Application Version is located")]
        [ReadOnly(true)]
        public override string VersionLocation
        {
            get
            {
                return "AppData/Utility/Version";
            }
            // The location is constant, so assignments are ignored.
            set
            {
            }
        }

        [Category("File Transfer")]
        [Description("Name of the Remote Folder where the selected file will be placed")]
        [ReadOnly(true)]
        public new string RemoteFolder
        {
            get
            {
                return "/flash";
            }
            // The argument is ignored; the base class always gets "/flash", so it matches what the
            // getter shows.
            set
            {
                base.RemoteFolder = "/flash";
            }
        }


        [Category("File Transfer")]
        [Description("Name of the File on the JNIOR")]
        [ReadOnly(true)]
        public new string RemoteFile
        {
            get
            {
                return "utility.jnior";
            }
            set
            {
                base.RemoteFile = "utility.jnior";
            }
        }

        [Category("File Transfer")]
        [Description("Whether the file will be deleted before the new one is transfered.  This is important when moving files to the /flash directory.")]
        [ReadOnly(true)]
        public new bool RemoveFirst
        {
            get { return true; }
            set { base.RemoveFirst = true; }
        }

        /// <summary>
        /// Reads the file in 2048-byte chunks into the upper half of a 4096-byte buffer. After each
        /// chunk is scanned, that half is copied down to the lower half, and the scan window starts
        /// 10 bytes before the new chunk, so a marker split across two chunks is still found. When
        /// it finds the marker it walks back over the digits and dots before it, then copies
        /// forward the digits and dots while skipping '/', '*' and '+', stopping at the first other
        /// byte. Returns the collected string, or empty if no marker is found or reading fails.
        /// </summary>
        private string readUpdateVersion(string filename)
        {
            try
            {
                BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read));
                if (br != null)
                {
                    byte[] inBuf = new byte[4096];
                    int n;
                    string ret = "";
                    // The read runs before ret is tested, and the loop ends at end of file or once
                    // a version has been captured.
                    while ((n = br.Read(inBuf, 2048, 2048)) > 0 && ret == "")
                    {
                        // The marker test reads up to i + 6 (4091), which stays inside the buffer;
                        // on the first pass the lower half is still zero, so no match can start
                        // there.
                        for (int i = 2038; i < 4086; i++)
                        {
                            if (inBuf[i] == '.' && inBuf[i + 1] == '/' && inBuf[i + 2] == '*' &&
                                inBuf[i + 3] == '+' && inBuf[i + 4] == '+' && inBuf[i + 5] == '*' && inBuf[i + 6] == '/')
                            {
                                /* move pointer back to beginning of numeral string */
                                while (!(inBuf[i - 1] < '0' || inBuf[i - 1] > '9') || inBuf[i - 1] == '.') i--;
                                /* parse out numeral string */
                                char[] c = new char[32];
                                int j = 0;
                                while (!((inBuf[i] < '0' || inBuf[i] > '9') && (inBuf[i] != '.' && inBuf[i] != '/' && inBuf[i] != '*')) || inBuf[i] == '+')
                                {
                                    if (inBuf[i] != '/' && inBuf[i] != '*' && inBuf[i] != '+')
                                        c[j++] = (char)inBuf[i];
                                    i++;
                                }
                                c[j] = '\0';
                                ret = new string(c, 0, j);
                                break;
                            }
                        }
                        // Keeps the chunk just scanned as the lower half, so the next pass can see
                        // its tail.
                        Array.Copy(inBuf, 2048, inBuf, 0, 2048);
                    }
                    br.Close();

                    return ret;
                }
            }
            catch (Exception e)
            {
                // The error is logged against the device's address, and the method falls through
                // to return an empty version.
                FileLogger.Error(this.JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(e));
            }
            return "";
        }

        /// <summary>
        /// Stores the update context first, so the base transfer and any logging use this device.
        /// </summary>
        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;

            bool ret = base.Execute(this.JniorUpdate);

            // Uses OR, so a failed step never clears a reboot that an earlier step requested.
            this.JniorUpdate._rebootNeeded |= ret;
            return ret;
        }

        public override string ToString()
        {
            return base.ToString() + ", version=" + this._version;
        }
    }
}
