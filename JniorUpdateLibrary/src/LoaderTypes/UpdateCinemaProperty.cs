/*
 * Transfers a cinema.jnior application file to /flash on the device, removing the old file first.
 * Its getters return fixed values for folder, name and remove flag, and its setters write those
 * fixed values into the base properties. The version comes from reading the local file, and a
 * successful transfer marks the update as needing a reboot. It reports that no JNIOR connection is
 * required.
 */
using System;
using System.IO;
using Evraria;
using System.ComponentModel;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class UpdateCinemaProperty : LoadFtpProperty
    {
        public UpdateCinemaProperty()
        {
        }

        public UpdateCinemaProperty(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Only the name and local file are used; the version is read from the file's content
        /// through LoadProperty.readUpdateVersion.
        /// </summary>
        public UpdateCinemaProperty(string name, string localFile, string remoteFolder, bool removeFirst, string version)
            : this(name)
        {
            this.LocalFile = localFile;
            FileInfo fi = new FileInfo(localFile);
            this.Version = LoadProperty.readUpdateVersion(fi.FullName);
        }

        public override string GetTypeName()
        {
            return "Update Cinema.JNIOR";
        }

        public override bool RequiresJniorConnection()
        {
            return false;
        }

        [Category("Version")]
        [ReadOnly(true)]
        [Description("Registry Key where the Application Version is located")]
        public override string VersionLocation
        {
            get { return "AppData/Cinema/Version"; }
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
                return "cinema.jnior";
            }
            // The setter discards the given value and stores the fixed name in the base property
            // instead.
            set
            {
                base.RemoteFile = "cinema.jnior";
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

        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;
            // The transfer's success flag is both returned and ORed into _rebootNeeded, so a
            // failure here never clears a reboot already requested by another step.
            bool rebootNeeded = base.Execute(this.JniorUpdate);
            this.JniorUpdate._rebootNeeded |= rebootNeeded;
            return rebootNeeded;
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
