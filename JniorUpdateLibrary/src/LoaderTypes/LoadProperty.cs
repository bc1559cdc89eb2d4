/*
 * Defines the abstract base for one update step: settings that are saved to XML, such as name,
 * checksum and whether the step is selected on load, plus helpers that subclasses call while they
 * run. A caller passes a JniorUpdate to Execute or Verify, and the subclasses shown store it in
 * the JniorUpdate property. The helpers then reach the device's telnet session, the credentials,
 * the temp folder and the cancel flag through that property, so they must not run before it is
 * assigned. readUpdateVersion is static and reads only a local package file. GetRemoteVersion
 * reads the matching registry value from the device, so the two versions can be compared.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using Evraria;
using JniorSupportTool;

namespace JniorUpdateLibrary.LoaderTypes
{
    /// <summary>
    /// Every concrete step type is listed here so XmlSerializer can write and read an item typed as
    /// LoadProperty as its actual subclass. A new step type that is not added to this list cannot
    /// be serialized through this base.
    /// </summary>
    [XmlInclude(typeof(LoadRegistryProperty)),
	XmlInclude(typeof(LoadFtpProperty)),
	XmlInclude(typeof(MkDirFtpProperty)),
	XmlInclude(typeof(DeleteFileProperty)),
	XmlInclude(typeof(LoadApplicationProperty)),
	XmlInclude(typeof(StopApplication)),
	XmlInclude(typeof(RebootProperty)),
	XmlInclude(typeof(CleanupProperty)),
	XmlInclude(typeof(TelnetProperty)),
	XmlInclude(typeof(RestoreFilesProperty)),
	XmlInclude(typeof(PreserveFilesProperty)),
	XmlInclude(typeof(UpdateRegistry)),
	DefaultProperty("Name")]
    public abstract class LoadProperty : IStepItem<LoadProperties>
    {
        /// <summary>
        /// Link to the running update that exists only at run time. It is kept out of the XML and
        /// the property grid, it is null until a step's Execute assigns it, and every helper below
        /// dereferences it.
        /// </summary>
        private JniorUpdate _jniorUpdate;

        [XmlIgnore, Browsable(false)]
        public JniorUpdate JniorUpdate
        {
            get { return _jniorUpdate; }
            set { _jniorUpdate = value; }
        }

        private bool _skipStep = false;

        [XmlIgnore, Browsable(false)]
        public bool SkipStep
        {
            get { return _skipStep; }
            set { _skipStep = value; }
        }

        /// <summary>
        /// Names of files, relative to the update's temp folder, that this step uses; MoveUsedFiles
        /// looks for them there. There is no setter, so only subclasses fill this array.
        /// </summary>
        protected string[] m_files;
        [Browsable(false)]
        public string[] Files
        {
            get
            {
                return m_files;
            }
        }

        /// <summary>
        /// Public fields marked DefaultValue(null) are left out of the saved XML while they are
        /// null.
        /// </summary>
        [Browsable(false), DefaultValue(null)]
        public string AbsoluteFile;
        private string _name;
        [XmlAttribute(AttributeName = "Name", DataType = "string")]
        [System.ComponentModel.
CategoryAttribute("General"), System.ComponentModel.
DescriptionAttribute("Name Used to Identify the Property")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [Browsable(false), DefaultValue(null)]
        public string Md5;

        [DefaultValue(true)]
        private bool _checkedOnLoad = true;
		[
		System.ComponentModel.
		CategoryAttribute("General"), System.ComponentModel.
		DescriptionAttribute("Whether or not the step be selected when the project loads"),
		TypeConverter(typeof(YesNoConverter))]
        public bool CheckedOnLoad
        {
            get { return _checkedOnLoad; }
            set { _checkedOnLoad = value; }
        }

        #region IStepItem<LoadProperties> Members

        protected LoadProperties _parent;
        /// <summary>
        /// Parent is implemented explicitly, so it is not a public member. XmlSerializer and the
        /// property grid therefore skip it, which keeps the back-reference to the project out of
        /// the saved XML.
        /// </summary>
        LoadProperties IStepItem<LoadProperties>.Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        #endregion

        public abstract string GetTypeName();
        public virtual bool RequiresJniorConnection()
        {
            return false;
        }

        /// <summary>
        /// The base version throws, so callers may only use it on subclasses that override it.
        /// </summary>
        public virtual void GetVersion(JniorUpdate jniorUpdate)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual bool Execute(JniorUpdate jniorUpdate)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns the project title with spaces turned into underscores, e.g. "Site A Update"
        /// becomes "Site_A_Update". It needs JniorUpdate to be set and a project title to be
        /// loaded.
        /// </summary>
        public string GetProjectName()
        {
            return this.JniorUpdate._loadProps.Title.Replace(" ", "_");
        }

        /// <summary>
        /// Copies or moves each listed file from the temp folder into dest, overwriting a file of
        /// the same name. Null or empty names and files that are not present are skipped, and a
        /// null list returns true. The first copy or delete failure is logged and returns false,
        /// and files handled before it stay in dest.
        /// </summary>
        public bool MoveUsedFiles(string dest, bool copy)
        {
            if (m_files == null) return true;
            string projectName = GetProjectName();
            foreach (string s in m_files)
            {
                if (String.IsNullOrEmpty(s)) continue;
                FileInfo fi = new FileInfo(Path.Combine(this.JniorUpdate.TEMP_FILES_FOLDER, s));
                if (fi.Exists)
                {
                    try
                    {
                        Trace.WriteLine((copy ? "Copying " : "Moving ") + fi.FullName + " to " + dest, JniorUpdate.IPAddress.ToString());
                        File.Copy(fi.FullName, Path.Combine(dest, fi.Name), true);
                        // The source is deleted only after the copy has succeeded, so a failed
                        // copy never loses it.
                        if (!copy) fi.Delete();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(ExceptionDetail.GetInfo(e), JniorUpdate.IPAddress.ToString());
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null when the login prompt is declined; otherwise returns the credentials that
        /// the prompt stored on the update.
        /// </summary>
        protected NetworkCredential RequestCredentials(object sender)
        {
            if (!this.JniorUpdate.PromptLogin()) return null;
            return this.JniorUpdate.Credentials;
        }

        /// <summary>
        /// Tries three formats in order: a package recognised by JanosUpd, a file whose extension
        /// is exactly ".jar" (read through its zip comment), and any other file, which is scanned
        /// for a version number followed by a marker. Any exception is written to the console and
        /// gives an empty string, and so does a scan that finds no marker.
        /// </summary>
        public static string readUpdateVersion(string filename)
        {
            try
            {
                FileInfo fi = new FileInfo(filename);

                // First test for .upd file format
                if (JanosUpd.IsJanosUpd(fi))
                {
                    JanosUpd.JanosFileInformation info = JanosUpd.GetInformation(fi);
                    return info.Version;
                }

                if (fi.Extension.Equals(".jar"))
                {
                    using (FileStream fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read))
                    {
                        using (ZipFile zf = new ZipFile(fs))
                        {
                            string version = zf.ZipFileComment;

                            // Removes every character that is not a digit or a dot. The index only
                            // advances when a character is kept, because Remove shifts the rest
                            // left. For example, "Version 2.1 build" becomes "2.1", and "v1.0
                            // (r5)" becomes "1.05".
                            for (int i = 0; i < version.Length; )
                            {
                                char c = version[i];
                                if (!((c >= '0' && c <= '9') || (c == '.'))) version = version.Remove(i, 1);
                                else i++;
                            }
                            return version;
                        }
                    }
                }

                // Changed to a BinaryReader so we can look for the binary patched version
                // number in the code
                BinaryReader stream = new BinaryReader(new FileStream(filename,
                    FileMode.Open, FileAccess.Read, FileShare.Read));
                if (stream != null)
                {

                    // The buffer has two 2048-byte halves. Each read fills the upper half, each
                    // scan covers the tail of the previous block plus the new block, and then the
                    // upper half is moved down. The scan starts at 1998, so the 50-byte overlap
                    // catches a marker that straddles a block boundary.
                    byte[] buffer = new byte[2048 * 2];
                    int nBlockSize;
                    int nTotalSize = 0;
                    // We do this twice in our algorithm.
                    string strVersion = "";
                    // The loop also ends once a version is found. Because the read comes first in
                    // the condition, one more block is read before that test is made.
                    while ((nBlockSize = stream.Read(buffer, 2048, 2048)) > 0
                        && strVersion == "")
                    {
                        // Buffer our search just to make sure we aren't searching past the end
                        // of the buffer we are reading into.
                        nTotalSize += nBlockSize;
                        int nSize;
                        // Before the last block, the scan stops 50 bytes short of the end so the
                        // seven-byte marker test never reads past index 4095. On the last block it
                        // stops at the end of the bytes actually read. Example: a 3000-byte file
                        // is read as blocks of 2048 and 952 bytes, so the first pass scans 1998 to
                        // 4045 and the second scans 1998 to 2999.
                        if (nTotalSize < stream.BaseStream.Length)
                            nSize = (2048 * 2) - 50;
                        else
                            nSize = nBlockSize + 2048;

                        for (int i = 2048 - 50; i < nSize; i++)
                        {
                            // Look for "./*++*/" following the version number.
                            // If we find it, then return it.
                            if (buffer[i] == '.' &&
                                buffer[i + 1] == '/' &&
                                buffer[i + 2] == '*' &&
                                buffer[i + 3] == '+' &&
                                buffer[i + 4] == '+' &&
                                buffer[i + 5] == '*' &&
                                buffer[i + 6] == '/')
                            {
                                // Back up over the version digits.
                                while ((buffer[i - 1] >= '0' && buffer[i - 1] <= '9') || buffer[i - 1] == '.') i--;

                                // Get version
                                char[] strFinal = new char[32];
                                int nInd = 0;
                                while ((buffer[i] >= '0' && buffer[i] <= '9') ||
                                    buffer[i] == '.' ||
                                    buffer[i] == '/' ||
                                    buffer[i] == '*' ||
                                    buffer[i] == '+')
                                {
                                    if (buffer[i] != '/' && buffer[i] != '*' && buffer[i] != '+')
                                        strFinal[nInd++] = (char)buffer[i];
                                    i++;
                                }
                                strFinal[nInd] = '\0';
                                strVersion = new string(strFinal, 0, nInd);

                                break;
                            }
                        }
                        // Moves the new block into the lower half so the next read can fill the
                        // upper half. Its last 50 bytes land at 1998–2047, which is where the next
                        // scan starts.
                        Array.Copy(buffer, 2048, buffer, 0, 2048);
                    }
                    stream.Close();
                    return strVersion;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return "";
        }
        /// <summary>
        /// Sends "registry &lt;key&gt;", discards the echoed command line up to the first CRLF,
        /// then captures until the '&gt;' prompt. It returns the trimmed text between " = " and the
        /// next CRLF, e.g. "Sys/Version = 1.4\r\n" gives "1.4". A missing echo, prompt or " = " is
        /// reported and gives an empty string, and so does a value with no CRLF after it.
        /// </summary>
        protected string GetRemoteVersion(string VersionLocation)
        {
            JniorUpdate.Telnet.Send("registry " + VersionLocation + "\r\n");


            // Scan to the next prompt.  
            if (!JniorUpdate.Telnet.ScanToPrompt("\r\n"))
            {
                JniorUpdate.ReportError("Could not find echo after sending registry command");
                return "";
            }

            StringBuilder sb = new StringBuilder();
            if (!JniorUpdate.Telnet.ScanToPrompt(">", sb))
            {
                JniorUpdate.ReportError("Could not find prompt after sending registry command");
                return "";
            }

            int index = sb.ToString().IndexOf(" = ");
            if (index == -1)
            {
                JniorUpdate.ReportError("Error Getting Version");
                return "";
            }

            string version = sb.ToString().Substring(index + 3);
            if (version.IndexOf("\r\n") >= 0)
            {
                version = version.Substring(0, version.IndexOf("\r\n")).Trim();
                return version;
            }
            return "";
        }

        /// <summary>
        /// Returns true when the user has asked to cancel. It only logs this, so callers must stop
        /// their work and return themselves.
        /// </summary>
        protected bool ShouldCancel()
        {
            if (JniorUpdate.CancellationPending)
            {
                AppLog.Info("User cancelled update");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called while the step is being edited; an implementation sets e.Cancel to reject the
        /// input.
        /// </summary>
        public abstract void Validating(CancelEventArgs e);

        /// <summary>
        /// Checks the device state after the step has run and returns false when that state does
        /// not match the step's settings.
        /// </summary>
        public abstract bool Verify(JniorUpdate jniorUpdate);
    }

}
