/*
 * Describes one update step that pushes a local file to a JNIOR over FTP and checks the outcome
 * through telnet commands. Setting LocalFile hashes the chosen file, copies it into a per-project
 * temp folder, keeps its name (or full path), defaults RemoteFile and reads the version. Execute
 * hashes the local copy and may download the remote copy so the upload can be skipped when the
 * hashes match; otherwise it calls DoFtp, which can delete the old file, creates missing folders,
 * uploads and polls ls -l until the file is listed or time runs out. Afterwards Execute can
 * download again to compare hashes and, for jnior.ini in flash, wait for the registry reload. The
 * download waits share the _downloadSaved and _savingDownload flags with the completion handler,
 * and the telnet and FTP steps read JniorUpdate, which Execute or GetVersion assigns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using JniorUpdateLibrary.FTP;
using System.IO;
using Evraria;
using System.Security.Cryptography;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml.Serialization;
using JniorUpdateLibrary.LoaderTypes;

namespace JniorUpdateLibrary.LoaderTypes
{
    /// <summary>
    /// XmlSerializer only handles derived types listed here, so a step held through a
    /// LoadFtpProperty reference can be written and read back as any of these subclasses; a new
    /// subclass needs its own XmlInclude line.
    /// </summary>
    [XmlInclude(typeof(UpdateJniorOSProperty))]
    [XmlInclude(typeof(UpdateSeries4OSProperty))]
    [XmlInclude(typeof(UpdateCinemaProperty))]
    [XmlInclude(typeof(UpdateBufferProperty))]
    [XmlInclude(typeof(UpdateTaskManagerProperty))]
    [XmlInclude(typeof(UpdateUtilityProperty))]
    [XmlInclude(typeof(UpdateSerialControlProperty))]
    [XmlInclude(typeof(UpdateSerialEthernetProperty))]
    [XmlInclude(typeof(LoadApplicationProperty))]
    [XmlInclude(typeof(LoadMacroFile))]
    [XmlInclude(typeof(LoadDevicesFile))]
    [XmlInclude(typeof(ExtractZipProperty))]
    [XmlInclude(typeof(TransferZipProperty))]
    public class LoadFtpProperty : LoadProperty
    {
        /// <summary>
        /// Cached version text; null or empty makes the Version getter read it again from the local
        /// file, so assigning string.Empty, as Execute does, forces a fresh read.
        /// </summary>
        protected string _version = null;
        private string _versionLocation;
        private string remoteFolder;
        private string remoteFile;
        private int retries = 0;
        /// <summary>
        /// _downloadSaved turns true only when a download finishes without error, while
        /// _savingDownload is cleared by the completion handler whenever a download ends; both are
        /// reset before each download and polled by Execute's wait loops.
        /// </summary>
        private bool _downloadSaved = false;
        private bool _savingDownload = true;
        /// <summary>
        /// When true, LocalFile stores the full path of the file; otherwise only the bare name is
        /// kept and GetFullLocalFileName resolves it later.
        /// </summary>
        public bool _useFullPath = false;

        /// <summary>
        /// Backing value for RemoveFirst; the getter can still return false for jnior.ini in a
        /// flash folder regardless of this value.
        /// </summary>
        private Boolean removeFirst = true;
        /// <summary>
        /// Last reported progress in tens of percent, one field for downloads and one for uploads;
        /// -1 means nothing reported yet, so a first event at 0% is logged. The fields are not
        /// reset between transfers.
        /// </summary>
        int _lastDownloadProgress = -1;
        int _lastUploadProgress = -1;

        public LoadFtpProperty()
        {
			// LocalFile and GetFullLocalFileName read slot 0 of m_files, so the array needs at
			// least one element before either is used.
			m_files = new string[1];
        }

        public LoadFtpProperty(string name)
        {
            this.Name = name;
			m_files = new string[1];
        }

        public LoadFtpProperty(string name, string localFile, string remoteFolder, bool removeFirst)
            : this(name)
        {
            // LocalFile is assigned before RemoteFolder because its setter may default RemoteFile
            // to the local file name; RemoveFirst is stored as given, but its getter may still
            // report false for jnior.ini in a flash folder.
            this.LocalFile = localFile;
            this.RemoteFolder = remoteFolder;
            this.RemoveFirst = removeFirst;
        }

        public override string GetTypeName()
        {
            return "File Transfer";
        }
        
        public override bool RequiresJniorConnection()
        {
            return false;
        }

        [Category("Version"), Description("Application Version"), ReadOnly(true)]
        public virtual string Version
        {
            // Lazy read: when no version is cached and LocalFile is set, the version is pulled out
            // of the resolved local file with readUpdateVersion. A missing file leaves the cache
            // as it was, and any exception stores an empty string; because empty counts as not
            // loaded, the next get tries again.
            get 
            {
                if (string.IsNullOrEmpty(_version))
                {
                    #region Load version from local file

                    //if we don't yet have a version for this file
                    //extract it from the file
                    if (!string.IsNullOrEmpty(this.LocalFile)) //only set the version if we have a local file
                    {
                        try
                        {
                            FileInfo tempFile = new FileInfo(this.GetFullLocalFileName());

                            //if the file exists
                            if (tempFile.Exists)
                            {
                                _version = LoadProperty.readUpdateVersion(tempFile.FullName);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            _version = string.Empty;
                        }
                    }

                    #endregion
                }
                return _version; 
            }
            set
            {
                _version = value;
            }
        }

        [Category("Version"), Description("Registry Key where the Application Version is located"), ReadOnly(true)]
        public virtual string VersionLocation
        {
            get { return _versionLocation; }
            set { _versionLocation = value; }
        }

        [Category("File Transfer"), 
            Description("Name of the Local File to be uploaded.  When selecting a file a browse dialog will appear and a copy of the selected file will be made to the project directory."),
            ///This attribute causes a nice browse button to appear when explanded in the Property browser
            Editor(typeof(AddFileEditor2), typeof(System.Drawing.Design.UITypeEditor))
        ]
        public string LocalFile
        {
            get { return m_files[0]; }
            set 
            {
                // Null or empty input is ignored, leaving the previous file, hash and version in
                // place.
                if (string.IsNullOrEmpty(value)) return;

                FileInfo tempFile = new FileInfo(value);

                if (tempFile.Exists)
                {
                    // For an existing file, AbsoluteFile keeps the path as chosen and Md5 receives
                    // its hash as uppercase hex with the dashes removed, for example bytes 0A FF
                    // become "0AFF".
                    this.AbsoluteFile = value;
                    
                    using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                    {
                        using (FileStream fileStream = System.IO.File.OpenRead(value))
                        {
                            byte[] hash = md5.ComputeHash(fileStream);
                            this.Md5 = BitConverter.ToString(hash).Replace("-", "");
                        }
                    }
                }

                //copy the selected local file to the temp files directory
                //only do this if the file actually exists
                if (tempFile.Exists && JniorUpdate != null)
                {
                    // Per-project copy folder: TEMP_FOLDER joined with the project title with
                    // spaces turned into underscores, so a title "My Project" gives a folder named
                    // My_Project under TEMP_FOLDER.
                    string localTempFilesDirectory = Path.Combine(JniorUpdate.TEMP_FOLDER, JniorUpdate._loadProps.Title.Replace(' ', '_'));
                    try
                    {
                        
                        // A file already inside the project folder is not copied onto itself;
                        // otherwise the folder is created when missing and an existing copy with
                        // the same name is overwritten.
                        if (!localTempFilesDirectory.Equals(tempFile.DirectoryName))
                        {
                            if (!Directory.Exists(localTempFilesDirectory))
                                Directory.CreateDirectory(localTempFilesDirectory);
                            tempFile.CopyTo(Path.Combine(localTempFilesDirectory, tempFile.Name), true);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Evraria.AppLog.Error("Error copying selected local file to the temp files directory", ex);
                    }

                    // From here on the setter works with the path inside the project folder, even
                    // when the copy above failed and was only logged, so the stored name and the
                    // version come from that location.
                    value = Path.Combine(localTempFilesDirectory, tempFile.Name);
                }

                //we will store the name of the local file.  The full path will be
                //resolved at download time
                tempFile = new FileInfo(value);
                
                //Create the m_files array if needed
                if (m_files == null || m_files.Length == 0) m_files = new string[1];

                //set the local file relative to the current project
                if (_useFullPath)
                    m_files[0] = tempFile.FullName;
                
                //always set it to just the name
                else
                    m_files[0] = tempFile.Name;
                


                #region set the Remote File
                //if remote file was not set, set it
                //default to same file name
                if (string.IsNullOrEmpty(this.RemoteFile))
                {
                    // RemoteFile is defaulted only when empty, so an explicit remote name survives
                    // later changes of the local file; the RemoteFile setter also turns spaces
                    // into underscores, e.g. "my app.jar" becomes "my_app.jar".
                    this.RemoteFile = tempFile.Name;
                }
                #endregion
                
                //When this is set, the version is also set automatically
                //this will allow for the user to skip selecting the version.
                if (!tempFile.Exists && JniorUpdate !=  null && JniorUpdate._loadProps != null)
                {
                    // A path that does not exist as given, such as a bare name resolved against
                    // the working directory, is looked up again under TEMP_FILES_FOLDER using the
                    // stored LocalFile value.
                    tempFile = new FileInfo(Path.Combine(JniorUpdate.TEMP_FILES_FOLDER, this.LocalFile));
                }
                
                if (tempFile.Exists)
                {
                    // Picking a file also sets Version, so the user need not enter it; if no file
                    // is found, Version keeps its previous value.
                    Version = readUpdateVersion(tempFile.FullName);
                }
            }
        }

        [Category("File Transfer"), 
            Description("MD% of the local file")]
        public string MD5
        {
            // Hashes the resolved local file on every get and returns uppercase hex, while
            // GetMD5HashFromFile returns lowercase, so the two forms only match under a
            // case-insensitive comparison. A missing file makes the get throw from File.OpenRead.
            get
            {
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                {
                    using (FileStream fileStream = System.IO.File.OpenRead( this.GetFullLocalFileName()))
                    {
                        byte[] hash = md5.ComputeHash(fileStream);
                        return BitConverter.ToString(hash).Replace("-", "");
                    }
                }
            }
        }
        /// <summary>
        /// Resolves the stored LocalFile value: an existing path is returned as its full name,
        /// otherwise the name part is looked for under TEMP_FILES_FOLDER. The fallback path is
        /// returned whether or not that file exists, so callers check Exists themselves; null comes
        /// back only when slot 0 is null.
        /// </summary>
        public string GetFullLocalFileName()
        {
            if (this.m_files[0] != null)
            {
                FileInfo tempFile = new FileInfo(this.m_files[0]);
                if (!tempFile.Exists)
                {
                   tempFile = new FileInfo(Path.Combine(JniorUpdate.TEMP_FILES_FOLDER, tempFile.Name));
                }
                return tempFile.FullName;

            }
            else
                return null;
        }


        [Category("File Transfer"), Description("Name of the Remote Folder on the JNIOR where this file will be placed")]
        public string RemoteFolder
        {
            get { return remoteFolder; }
            set { remoteFolder = value; }
        }

        [Category("File Transfer"), Description("Desired File name of the remote file")]
        public string RemoteFile
        {
            get { return remoteFile; }
            // Assigning null throws here, because Replace is called on the incoming value.
            set { remoteFile = value.Replace(' ', '_'); }
        }

        [Category("File Transfer"), 
        Description("Whether the file will be deleted before the new one is transfered.  This is important when moving files to the /flash directory."),
        ReadOnly(true)]
        public Boolean RemoveFirst
        {
            // The override applies only when RemoteFolder contains "flash" anywhere and RemoteFile
            // is exactly "jnior.ini" (case-sensitive): folder /flash with jnior.ini gives false
            // even if removeFirst is true, while JNIOR.INI keeps the stored value.
            get 
            {
                //The jnior.ini file is a „safe file“; it will not be copied to the flash file system,
                //but will directly replace the old existing jnior.ini file

                if (!string.IsNullOrEmpty(RemoteFolder) && RemoteFolder.Contains("flash") && !string.IsNullOrEmpty(RemoteFile) && RemoteFile.Equals("jnior.ini"))
                    return false;
                else
                    return removeFirst; 
            }
            set { removeFirst = value; }
        }

        /// <summary>
        /// Version is a read from a local file and does not need to be done with the JNIOR
        /// </summary>
        /// <param name="jniorUpdate"></param>
        public override void GetVersion(JniorUpdate jniorUpdate)
        {
            // Only stores the update context so later property reads and telnet calls have a
            // JniorUpdate; nothing is fetched from the device here.
            this.JniorUpdate = jniorUpdate;
        }

        /// <summary>
        /// Version will be retrieved using the Registry $PROP command
        /// </summary>
        private string GetRemoteVersion()
        {
            string jniorRetValue;

            // Sends the registry command for VersionLocation, then reads up to the CRLF of the
            // echoed command line so the echo is not mistaken for the answer.
            JniorUpdate.Telnet.Send("registry " + this.VersionLocation + "\r\n");
            if (!JniorUpdate.Telnet.ScanToPrompt("\r\n"))
            {
                JniorUpdate.ReportError("Could not find echo after sending registry command");
                return "";
            }
            
            // The reply is collected up to the next prompt; the value is the text after the first
            // " = " up to the following CRLF, trimmed, so a reply key = 1.2 followed by CRLF and
            // the prompt yields 1.2.
            StringBuilder sb2 = new StringBuilder();
            if (!JniorUpdate.Telnet.ScanToPrompt(">", sb2))
            {
                JniorUpdate.ReportError("Could not find prompt after sending registry command");
                return "";
            }

            int startIndex = sb2.ToString().IndexOf(" = ");
            // Each failure path reports an error and returns an empty string rather than null.
            if (startIndex == -1)
            {
                JniorUpdate.ReportError("Error Getting Version");
                return "";
            }
            jniorRetValue = sb2.ToString().Substring(startIndex + 3);
            if (jniorRetValue.IndexOf("\r\n") >= 0)
            {
                jniorRetValue = jniorRetValue.Substring(0, jniorRetValue.IndexOf("\r\n")).Trim();
                return jniorRetValue;
            }
            // A value with no CRLF after it also yields an empty string, but without an error
            // report.
            return string.Empty;
        }

        /// <summary>
        /// Generates an md5 hash from a local file
        /// </summary>
        /// <param name="fileName">location of the local file</param>
        /// <returns>hex representation of the string with no spaces or dashes</returns>
        protected string GetMD5HashFromFile(string fileName)
        {
            // Produces the lowercase 32-character hex MD5 of the file, two digits per byte; every
            // hash comparison in Execute and Verify uses this form. FileShare.Read lets other
            // readers keep the file open meanwhile.
            FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }


        /// <summary>
        /// Loads a local file to the remote JNIOR
        /// </summary>
        /// <param name="jniorUpdate"></param>
        public override bool Execute(JniorUpdate jniorUpdate)
        {
            try
            {
                // Stores the context first, since the telnet calls, the progress handlers and
                // DoFtp all go through JniorUpdate.
                JniorUpdate = jniorUpdate;

                //make sure the path cache is empty
                //changing directories doesn't properly reset the jnior path, in which case commands such as "reg -i ..." won't work anymore
                JniorUpdate.Telnet.SendCommand("cd /"); 

                // A missing local file makes the Length read below throw, which the outer catch
                // turns into a false result.
                FileInfo localFile = new FileInfo(GetFullLocalFileName());

                bool fileExists;
                // The remote path is folder plus name with doubled slashes collapsed, e.g.
                // RemoteFolder "/flash/" and RemoteFile "app.jar" give /flash/app.jar.
                string fileToUpload = this.RemoteFolder + "/" + RemoteFile;
                fileToUpload = fileToUpload.Replace("//", "/");
                string downloadedFileMD5 = null;

                // Clearing the cached version makes the next Version read take it from the local
                // file again.
                this.Version = string.Empty;

                FtpFileInfo ftpFileInfo = new FtpFileInfo();
                // The same FtpFileInfo serves the comparison download, the _verify entry and the
                // upload-verify download; its Size comes from the local file length cast to int.
                ftpFileInfo.ParentDirectory = "/%2f" + this.RemoteFolder;
                ftpFileInfo.Name = this.RemoteFile;
                ftpFileInfo.Size = (int)localFile.Length;

                String localFileMD5 = GetMD5HashFromFile(localFile.FullName);

                // Registers this remote file together with the lowercase local hash in
                // jniorUpdate._verify.
                jniorUpdate._verify.Add(ftpFileInfo, localFileMD5);
                
                // With ForceUpload the comparison is skipped entirely. Otherwise FileComparison
                // chooses between downloading the remote copy and only querying the registry
                // version; the version branch leaves downloadedFileMD5 null, so the upload still
                // happens.
                if (!this.JniorUpdate.ForceUpload)
                {
                    //download the file if it exists
                    if (this.JniorUpdate.FileComparison)
                    {
                        string fileInfoString;
                        fileInfoString = this.JniorUpdate.Telnet.SendCommand("ls -l " + fileToUpload);
                        // The file counts as present unless the lowercased listing contains "no
                        // such" or "total 0"; DoFtp repeats the same test.
                        fileExists = fileInfoString.ToLower().IndexOf("no such") == -1;
                        int indexOf = fileInfoString.ToLower().IndexOf("total 0");
                        fileExists &= indexOf == -1;
                        JniorUpdate.ReportInformation("File Comparison, " + fileToUpload + " exists? " + fileExists.ToString());

                        if (!fileExists)
                        {
                            Evraria.FileLogger.Info(this.JniorUpdate.IPAddress.ToString(), this.RemoteFile + " does not exist so we can not download it");
                        }
                        else //we can download it
                        {
                            TelnetFileInfo[] tfis = TelnetFileInfo.GetFileInfo(fileInfoString);
                            if (tfis == null)
                                //if we can't find the file information, we just download it
                                System.Console.Write("ahh");

                            TelnetFileInfo tfi = tfis != null ? tfis[0] : null;

                            // Downloads the current remote copy with JniorUpdate's credentials,
                            // which can be asked for again through RequestCredentials.
                            FtpDownload ftpDownload = new FtpDownload(this.JniorUpdate.IPAddress.ToString(), ftpFileInfo);
                            ftpDownload.Credentials = this.JniorUpdate.Credentials;
                            ftpDownload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(ftpDownload_ProgressChanged);
                            ftpDownload.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ftpDownload_RunWorkerCompleted);
                            ftpDownload.RequestCredentials += new Delegates.RequestCredentialsHandler(RequestCredentials);
                            // Flags are reset before starting so a value left by an earlier
                            // download cannot end the wait early.
                            _downloadSaved = false;
                            _savingDownload = true;
                            ftpDownload.DownloadFiles();

                             // Polls once a second until the download worker stops or the
                             // completion handler clears _savingDownload; ShouldCancel is not
                             // checked here, though the progress handler can cancel the download.
                             while (ftpDownload.IsBusy && _savingDownload)
                                System.Threading.Thread.Sleep(1000);

                            // Hashes and then deletes the temp copy. The upload below is skipped
                            // only when this hash equals the local one, e.g. ForceUpload off,
                            // FileComparison on and an identical remote file lead to "Update Not
                            // Needed" and a true result without DoFtp.
                            downloadedFileMD5 = GetMD5HashFromFile(ftpDownload.TempFileName);
                            this.JniorUpdate.ReportInformation("Local File MD5 " + localFileMD5);
                            this.JniorUpdate.ReportInformation("Remote File MD5 " + downloadedFileMD5);
                            File.Delete(ftpDownload.TempFileName);
                        }

                    }
                    else //we only want to get the verstion
                    {
                        // version passed from GetVersion() should match the version read from the remote
                        // device, otherwise the upgrade fails
                        GetRemoteVersion();
                    }
                }

                //If the files are not the same, upload the new file
                if (this.JniorUpdate.ForceUpload || downloadedFileMD5 != localFileMD5)
                {

                    //////////////////////////////////////////////////////////////////////
                    //Get some info about the registry before the download
                    //////////////////////////////////////////////////////////////////////
                    DateTime lastReg = DateTime.MinValue;
                    string lastRegLine = null;
                    // Only for jnior.ini whose folder, with leading slashes removed, is exactly
                    // "flash" (so /flash matches, /flash/cfg does not) and whose model starts with
                    // '3': the last line of jniorsys.log is kept as a marker so the wait after the
                    // upload looks only at later log lines.
                    if (!string.IsNullOrEmpty(RemoteFolder) && RemoteFolder.TrimStart("/".ToCharArray()).Equals("flash") && (!string.IsNullOrEmpty(RemoteFile) && RemoteFile.Equals("jnior.ini")))
                    {
                        //only use jniorsys.log on 3110s
                        if (JniorUpdate.Telnet.Model[0] == '3')
                        {

                            //Get the date/time of the last regsitry update
                            DateTime timeStart = DateTime.Now;
                            string lastLogLines = JniorUpdate.Telnet.SendCommand("cat jniorsys.log");
                            // The marker is the text after the final CRLF; output ending in a CRLF
                            // gives an empty marker, and output without any CRLF is taken whole.
                            int startidx = lastLogLines.LastIndexOf("\r\n");
                            if (startidx >= 0)
                                startidx += 2;
                            else
                                startidx = 0;
                            lastRegLine = lastLogLines.Substring(startidx);

                            // Only times the cat command and writes the span to the console.
                            TimeSpan ts = DateTime.Now.Subtract(timeStart);
                            Console.WriteLine(ts.ToString());

                            //Find the last reg info
                            int idx = lastRegLine.IndexOf(", ");
                            if (idx != -1)
                            {
                                string strTime = lastRegLine.Substring(0, idx);
                                // The marker's text before the first comma-space is parsed as an
                                // en-US date; text that does not parse throws, and the outer catch
                                // makes Execute return false.
                                lastReg = DateTime.Parse(strTime, new CultureInfo("en-US", false));
                            }

                        }
                    }

                    //perfom the ftp
                    if (false == DoFtp())
                    {
                        // DoFtp reports its own errors, so a false result simply ends the step
                        // without verification or registry wait; an UpdateFailedException from
                        // DoFtp lands in the outer catch and also gives false.
                        return false;
                    }

                    //////////////////////////////////////////////////////////////////////
                    //DoFtp does an upload only.  We need to do a download and 
                    //compare the file to verify that every thing made it up
                    if (this.JniorUpdate.DoUploadVerify)
                    {
                        // Verification downloads the file again with the same FtpFileInfo and
                        // requires a download that finished without error and whose lowercase hash
                        // equals the local hash; otherwise the step fails.
                        try
                        {
                            FtpDownload ftpDownload = new FtpDownload(this.JniorUpdate.IPAddress.ToString(), ftpFileInfo);
                            ftpDownload.Credentials = this.JniorUpdate.Credentials;
                            ftpDownload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(ftpDownload_ProgressChanged);
                            ftpDownload.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ftpDownload_RunWorkerCompleted);
                            _downloadSaved = false;
                            _savingDownload = true;
                            ftpDownload.DownloadFiles();

                            while (ftpDownload.IsBusy && _savingDownload)
                                System.Threading.Thread.Sleep(1000);

                            if (_downloadSaved)
                            {
                                downloadedFileMD5 = GetMD5HashFromFile(ftpDownload.TempFileName);
                                this.JniorUpdate.ReportInformation("Remote File MD5 " + downloadedFileMD5);
                                File.Delete(ftpDownload.TempFileName);

                                if (downloadedFileMD5 != localFileMD5)
                                {
                                    this.JniorUpdate.ReportError("Verify of " + this.RemoteFile + " Failed!");
                                    return false;
                                }
                                else
                                {
                                    this.JniorUpdate.ReportInformation(this.RemoteFile + " Verified!");
                                }
                            }
                            else
                            {
                                this.JniorUpdate.ReportError("Verify of " + this.RemoteFile + " Failed!");
                                return false;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            // Any exception during verification is logged and reported, and ends
                            // the step with false.
                            Evraria.FileLogger.Error(this.JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(ex));
                            this.JniorUpdate.ReportError(ExceptionDetail.GetInfo(ex));
                            return false;
                        }
                    }

                    //////////////////////////////////////////////////////////////////////
                    //After updating the registry, give the jnior time to load the
                    //new registry and start any missing service
                    //We do this only if we know that the jnior knew there was an update
                    //to the jnior.ini file
                    if (!string.IsNullOrEmpty(RemoteFolder) && RemoteFolder.TrimStart("/".ToCharArray()).Equals("flash") && (!string.IsNullOrEmpty(RemoteFile) && RemoteFile.Equals("jnior.ini")))
                    {
                        //only use jniorsys.log on 3110s
                        if (JniorUpdate.Telnet.Model[0] == '3')
                        {
                            // Waits up to 90 seconds for jniorsys.log to show the reload;
                            // cancelling returns false, while a timeout only reports and lets
                            // Execute go on to return true.
                            JniorUpdate.ReportInformation("Waiting for JNIOR to reload registry...");
                            DateTime startTime = DateTime.Now;
                            DateTime timeOut = DateTime.Now.AddSeconds(90);
                            bool breakOut = false;
                            while (!breakOut)
                            {
                                if (ShouldCancel())
                                    return false;
                                // Setting breakOut here does not leave the loop at once: the sleep
                                // and one more log read still run, so the wait can last about 95
                                // seconds plus command time.
                                if (DateTime.Now > timeOut)
                                {
                                    JniorUpdate.ReportInformation("The reloading of the jnior.ini file was not detected.  Timing out and continuing.");
                                    breakOut = true;
                                }

                                System.Threading.Thread.Sleep(5000);
                                DateTime time = DateTime.Now;
                                // Each pass rereads the whole log and then cuts it down to the
                                // text after the marker, so reload messages from before the upload
                                // are ignored.
                                string lastLogLines = JniorUpdate.Telnet.SendCommand("cat jniorsys.log");
                                Console.WriteLine(DateTime.Now.Subtract(time).ToString());

                                //created the substring from the last reg line so that we can ignore any previous
                                //"reloaded external-registry" messages
                                if (null != lastRegLine)
                                {
                                    // When the marker is no longer in jniorsys.log, the code reads
                                    // jniorsys.log.bak instead and prepends the backup's text
                                    // after the marker to the current log, so lines written in
                                    // between are still scanned.
                                    if (lastLogLines.IndexOf(lastRegLine) == -1)
                                    {
                                       string lastLogLinesBackup =  JniorUpdate.Telnet.SendCommand("cat jniorsys.log.bak");
                                       lastLogLinesBackup = lastLogLinesBackup.Substring(lastLogLinesBackup.IndexOf(lastRegLine) + lastRegLine.Length);
                                       lastLogLines = lastLogLinesBackup + "\r\n" + lastLogLines;
                                    }
                                    else
                                    {
                                        lastLogLines = lastLogLines.Substring(lastLogLines.IndexOf(lastRegLine) + lastRegLine.Length);
                                    }
                                }

                                if (!string.IsNullOrEmpty(lastLogLines))
                                {
                                    // Lines are split on CRLF with empty entries dropped.
                                    string[] logLines = lastLogLines.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string ll in logLines)
                                    {
                                        // The reload text counts only when it does not start the
                                        // line (index above zero). Each line checked becomes the
                                        // new marker, so the next pass only scans text written
                                        // after it.
                                        if (ll.IndexOf("updated externally - reloaded Registry") > 0)
                                        {
                                            TimeSpan ts = DateTime.Now.Subtract(startTime);
                                            JniorUpdate.ReportInformation("The new jnior.ini file has been loaded in " + ts.TotalSeconds + " seconds.");
                                            breakOut = true;
                                            break;
                                        }
                                        //keep track of the last line that we checked so we can find new lines
                                        lastRegLine = ll;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Models not starting with '3' get a reg -i command naming the
                            // uploaded file instead of the log wait; its reply is not checked.
                            this.JniorUpdate.Telnet.SendCommand("reg -i " + this.RemoteFolder + "/" + remoteFile);
                        }
                    }

                }
                else
                {
                    // Reached when the hashes match; the step still counts as successful.
                    JniorUpdate.ReportInformation("Update Not Needed");
                }
            }
            catch (Exception ex)
            {
                // Any exception not handled above is logged and turns into false.
                Evraria.AppLog.Error("Error during Ftp Transfer", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Completion handler for both Execute downloads: a result without error marks the temp
        /// file as usable, and in every case _savingDownload is cleared to end the polling loop.
        /// _downloadSaved is set first, so the waiting loop sees it once it leaves.
        /// </summary>
        void ftpDownload_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            //only process the results if we didn't encounter an error.
            if (e.Error == null)
            {
                _downloadSaved = true;
            }
            _savingDownload = false;
        }

        /// <summary>
        /// Uploads the resolved local file to RemoteFolder/RemoteFile and confirms over telnet that
        /// it appears: optional delete of the old file, creation of missing folders, FTP upload,
        /// then a polling wait for the commit. Ordinary failures are reported and return false; an
        /// UpdateFailedException for a full flash file system is rethrown to the caller.
        /// </summary>
        private bool DoFtp()
        {
            bool fileExists;
            string fileToUpload = this.RemoteFolder + "/" + RemoteFile;
            fileToUpload = fileToUpload.Replace("//", "/");

            // A cancel before any work returns false without a report.
            if (ShouldCancel()) return false;

            try
            {
                try
                {
                    if (string.IsNullOrEmpty(GetFullLocalFileName()))
                    {
                        JniorUpdate.ReportError("Local File was not defined.  Skipping step");
                        return false;
                    }

                    // Resets the telnet working directory, as Execute does, before any ls or rm.
                    JniorUpdate.Telnet.SendCommand("cd /");
                    FileInfo localFile = new FileInfo(GetFullLocalFileName());
                    if (!localFile.Exists)
                    {
                        JniorUpdate.ReportError(localFile.FullName + " does not exist");
                        return false;
                    }
                    FileLogger.Info(this.JniorUpdate.IPAddress.ToString(), "FtpLoadProperty :: " + localFile.FullName + " exists? " + localFile.Exists.ToString());

                    // Delete sequence: list, remove if present, list again; the step fails if the
                    // file is still listed after rm or if any prompt is not found.
                    if (RemoveFirst)
                    {
                        JniorUpdate.ReportInformation("Check the file system to see if we need to remove " + this.RemoteFile);

                        JniorUpdate.Telnet.Send("ls " + fileToUpload + "\r\n");
                        StringBuilder sb = new StringBuilder();
                        if (!JniorUpdate.Telnet.ScanToPrompt(">", sb))
                        {
                            JniorUpdate.ReportError("Could not perform a directory listing for " + this.RemoteFolder);
                            return false;
                        }

                        // Same presence test as in Execute: absent when the lowercased output has
                        // "no such" or "total 0".
                        fileExists = sb.ToString().ToLower().IndexOf("no such") == -1;
                        int indexOf = sb.ToString().ToLower().IndexOf("total 0");
                        fileExists &= indexOf == -1;
                        JniorUpdate.ReportInformation("Remove, " + fileToUpload + " exists? " + fileExists.ToString());

                        if (!fileExists)
                        {
                            JniorUpdate.ReportInformation(this.RemoteFile + " does not exist, remove not needed");
                        }
                        else
                        {
                            JniorUpdate.ReportInformation("Deleting " + this.RemoteFile);

                            JniorUpdate.Telnet.Send("rm " + fileToUpload + "\r\n");
                            sb = new StringBuilder();
                            if (!JniorUpdate.Telnet.ScanToPrompt(">", sb))
                            {
                                JniorUpdate.ReportError("Could not remove " + this.RemoteFile);
                                return false;
                            }

                            //verfiy that it was removed
                            JniorUpdate.Telnet.Send("ls " + fileToUpload + "\r\n");
                            sb = new StringBuilder();
                            if (!JniorUpdate.Telnet.ScanToPrompt(">", sb))
                            {
                                JniorUpdate.ReportError("Could not perform a directory listing for " + this.RemoteFolder);
                                return false;
                            }

                            fileExists = sb.ToString().ToLower().IndexOf("no such") == -1;
                            indexOf = sb.ToString().ToLower().IndexOf("total 0");
                            fileExists &= indexOf == -1;
                            JniorUpdate.ReportInformation("Post Delete, " + fileToUpload + " exists? " + fileExists.ToString());

                            if (!fileExists)
                            {
                                JniorUpdate.ReportInformation(this.RemoteFile + " Removed!");
                            }
                            else
                            {
                                JniorUpdate.ReportError(this.RemoteFile + " Remove Failed!");
                                return false;
                            }
                        }
                    }

                    JniorUpdate.ReportInformation("Uploading " + GetFullLocalFileName() + " as " + this.RemoteFile + " to " + JniorUpdate.IPAddress.ToString());

                    // Missing folders are created one level at a time; each mkdir is followed by
                    // an ls, and a level still missing throws, which the inner catch reports and
                    // turns into false.
                    string jniorRetValue = this.JniorUpdate.Telnet.SendCommand("ls " + RemoteFolder);

                    //create the folder if it does not exist
                    if (jniorRetValue.ToLower().Contains("no such"))
                    {
                        //building string
                        string folderPath = "";
                        // Each part extends the path, so for RemoteFolder "flash/apps" the checks
                        // run on /flash and then /flash/apps.
                        string[] pathParts = RemoteFolder.Split(new char[] { '/' });
                        foreach (string p in pathParts)
                        {
                            folderPath += "/" + p;
                            string checkResults = JniorUpdate.Telnet.SendCommand("ls " + folderPath);
                            if (checkResults.ToLower().Contains("no such"))
                            {
                                JniorUpdate.ReportInformation("Creating " + folderPath);
                                JniorUpdate.Telnet.SendCommand("mkdir " + folderPath);
                                checkResults = JniorUpdate.Telnet.SendCommand("ls " + folderPath);
                                if (checkResults.ToLower().Contains("no such"))
                                {
                                    throw new Exception("Failed to create " + folderPath);
                                }
                            }
                        }
                    }

                    //create the file object that contains the directory
                    //and desired remote file name
                    FtpFileInfo ftpFileInfo = new FtpFileInfo();
                    // Same FtpFileInfo shape as in Execute; its Size is what the ls -l listing is
                    // later checked against.
                    ftpFileInfo.ParentDirectory = "/%2f" + this.RemoteFolder;
                    ftpFileInfo.Name = this.RemoteFile;
                    ftpFileInfo.Size = (int)localFile.Length;

                    //create the uploader
                    FtpUpload ftpUpload = new FtpUpload(JniorUpdate.IPAddress.ToString(), ftpFileInfo);
                    ftpUpload.Credentials = JniorUpdate.Credentials;
                    ftpUpload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(ftpUpload_ProgressChanged);
                    // Progress and credential prompts are wired before the upload starts; no
                    // completion handler is attached, so success is read from Complete afterwards.
                    ftpUpload.RequestCredentials += new Delegates.RequestCredentialsHandler(RequestCredentials);
                    //upload the file
                    ftpUpload.UploadFile(localFile.FullName);
                    // Polls every second while busy; a cancel breaks out without waiting for the
                    // worker to stop.
                    while (ftpUpload.IsBusy)
                    {
                        System.Threading.Thread.Sleep(1000);
                        if (ShouldCancel()) break;
                    }

                    // An incomplete upload after a cancel is reported and then falls through to
                    // the next cancel check, which returns false; any other incomplete upload
                    // returns false here.
                    if (!ftpUpload.Complete)
                    {
                        if (ShouldCancel())
                        {
                            JniorUpdate.ReportError("User cancelled update");
                        }
                        else
                        {
                            JniorUpdate.ReportError("Upload not complete");
                            return false;
                        }
                    }

                    if (ShouldCancel()) return false;

                    JniorUpdate.ReportInformation("Upload " + this.RemoteFile + " Complete");

                    FileLogger.Info(this.JniorUpdate.IPAddress.ToString(),"??? LOCATE " + RemoteFile + " IN " + RemoteFolder + " ???");

                    //wait until the file shows up after the upload
                    int timeout = 30;
                    // The commit wait is 30 seconds, or 120 when the folder name contains flash or
                    // extrn in any letter case; the same value is passed as SendCommand's second
                    // argument to each ls -l and rm below.
                    if (null != RemoteFolder && (RemoteFolder.ToLower().Contains("flash") || RemoteFolder.ToLower().Contains("extrn")))
                    {
                        timeout = 120;
                        JniorUpdate.ReportInformation("Committing File to " + RemoteFolder + ".  This may take a minute");
                    }
                    DateTime end = DateTime.Now.AddSeconds(timeout);

                    // Models starting with '3' get an extra fixed 10-second pause before the first
                    // listing when writing to those folders.
                    if (JniorUpdate.Telnet.Model[0] == '3' && null != RemoteFolder && (RemoteFolder.ToLower().Contains("flash") || RemoteFolder.ToLower().Contains("extrn")))
                    {
                        System.Threading.Thread.Sleep(10000);
                    }

                    // Each pass lists the file: an empty parse result throws, a reported size of 0
                    // triggers one re-list, and a size still different from the local length leads
                    // to the $$$ check, while a nonzero wrong size goes straight to the presence
                    // test. A file found present ends the loop with success; passes are 5 seconds
                    // apart.
                    do
                    {
                        string fileInfoString = JniorUpdate.Telnet.SendCommand("ls -l " + fileToUpload, timeout);
                        FileLogger.Info(this.JniorUpdate.IPAddress.ToString(), fileInfoString);
                        TelnetFileInfo[] tfis = TelnetFileInfo.GetFileInfo(fileInfoString);
                        
                        if (null != tfis)
                        {
                            if (tfis.Length == 0)
                                throw new Exception("File was not uploaded successfully");

                            if (tfis[0].Size != ftpFileInfo.Size)
                            {
                                if (tfis[0].Size == 0)
                                {
                                    fileInfoString = JniorUpdate.Telnet.SendCommand("ls -l " + fileToUpload, timeout);
                                    FileLogger.Info(this.JniorUpdate.IPAddress.ToString(), fileInfoString);
                                    tfis = TelnetFileInfo.GetFileInfo(fileInfoString);
                                    if (null != tfis)
                                    {
                                        if (tfis.Length == 0)
                                            throw new Exception("File was not uploaded successfully");

                                        if (tfis[0].Size != ftpFileInfo.Size)
                                        {
                                            //Look for any remaining $$$ files to remove.  This could happen if the flash file system
                                            //is full
                                            string results = JniorUpdate.Telnet.SendCommand("ls -l", timeout);
                                            // Here ls -l has no path, so it lists the telnet
                                            // working directory set to the root above; entries
                                            // containing $$$ are removed one by one before
                                            // UpdateFailedException is thrown, and without them a
                                            // plain size-mismatch exception is thrown instead.
                                            if (results.Contains("$$$"))
                                            {
                                                TelnetFileInfo[] fileList = TelnetFileInfo.GetFileInfo(results);
                                                foreach (TelnetFileInfo fileInfo in fileList)
                                                {
                                                    if (fileInfo.FullName.Contains("$$$"))
                                                    {
                                                        JniorUpdate.ReportInformation("$$$ file found.  Removing " + fileInfo.FullName);
                                                        JniorUpdate.Telnet.SendCommand("rm " + fileInfo.FullName, timeout);
                                                    }
                                                }
                                                // UpdateFailedException is the only exception the
                                                // inner catch rethrows, so this message reaches
                                                // Execute's catch instead of being reported here.
                                                throw new UpdateFailedException("Error committing to flash.  The flash file system may be full.  Please remove unused applications or files from the flash directory and try again.");
                                            }
                                            else
                                            {
                                                throw new Exception("File Size of " + tfis[0].Size + " for " + tfis[0].Name + " is incorrect. Should be " + ftpFileInfo.Size);
                                            }
                                        }
                                    }
                                }
                            }

                            //sometimes the file could take awhile to move from the $$$ state to the final flash file
                            //We don't care if the $$$ file is there or not because that means we are waiting for the commit
                            {
                                // Presence is judged from the latest listing text; a missing file
                                // is reported and the loop tries again until the deadline.
                                fileExists = fileInfoString.ToLower().IndexOf("no such") == -1;
                                int indexOf = fileInfoString.ToLower().IndexOf("total 0");
                                fileExists &= indexOf == -1;
                                JniorUpdate.ReportInformation("Post Upload, " + fileToUpload + " exists? " + fileExists.ToString());

                                if (!fileExists)
                                {
                                    //More debug information so that we can compare on the server
                                    //what is going on with this.  If the file is not found, it is commited better
                                    //here.
                                    fileInfoString = JniorUpdate.Telnet.SendCommand("ls " + fileToUpload.Substring(0, Math.Max(0, fileToUpload.LastIndexOf("/"))));
                                    // Logs the parent folder listing so the device's actual
                                    // contents can be compared afterwards.
                                    FileLogger.Info(this.JniorUpdate.IPAddress.ToString(), fileInfoString);
                                    JniorUpdate.ReportError(this.RemoteFile + " Not Found In " + RemoteFolder);
                                }
                                else
                                {
                                    JniorUpdate.ReportInformation("Transfer " + fileToUpload + " successful");

                                    break;
                                }
                            }
                        }
                        else
                        {
                            Console.WriteLine("TFIS is null");
                            Console.WriteLine(fileInfoString);
                        }

                        // The deadline check comes before the sleep, so once end has passed the
                        // next pass throws instead of waiting.
                        if (DateTime.Now > end)
                        {
                            throw new Exception("Timeout expired on committing file to " + RemoteFolder);
                        }

                        System.Threading.Thread.Sleep(5000);

                    } while (DateTime.Now < end.AddSeconds(30)); //doing it for 30 extra secs
                }
                catch (Exception ex)
                {
                    // UpdateFailedException passes on to the caller; every other exception is
                    // logged, reported and turned into false.
                    if (ex is UpdateFailedException)
                        throw ex;
                    FileLogger.Error(this.JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(ex));
                    JniorUpdate.ReportError(ExceptionDetail.GetInfo(ex));
                    return false;
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // Logs the socket error before flagging the connection failure on the JniorUpdate.
                FileLogger.Error(this.JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(ex));
                //Make sure that the update record is marked as failed
                //we didn't really try to do an update since we could not connect
                JniorUpdate._couldNotConnect = true;
                return false;
            }

            return true;

        }

        /// <summary>
        /// Download progress: forwards a pending cancel to the downloader and reports only when the
        /// percentage enters a new tens bucket, so 37% then 39% report once while 37% then 41%
        /// report twice.
        /// </summary>
        void ftpDownload_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            //send a cancel command if the cancel button was pressed
            FtpDownload fileDownloader = (FtpDownload)sender;
            if (JniorUpdate.CancellationPending)
                fileDownloader.CancelAsync();

            if (e.ProgressPercentage / 10 != this._lastDownloadProgress)
            {
                JniorUpdate.ReportInformation(e.UserState.ToString() + ": " + fileDownloader.GetFileInfo().Name + " - " + e.ProgressPercentage + "%");
                _lastDownloadProgress = e.ProgressPercentage / 10;
            }
        }
        
        /// <summary>
        /// Upload counterpart of the download handler, with its own bucket field and the file name
        /// taken from the uploader's FtpFileInfo.
        /// </summary>
        void ftpUpload_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            //send a cancel command if the cancel button was pressed
            FtpUpload fileUploader = (FtpUpload)sender;
            if (JniorUpdate.CancellationPending)
                fileUploader.CancelAsync();

            if (e.ProgressPercentage/10 != this._lastUploadProgress)
            {
                JniorUpdate.ReportInformation(e.UserState.ToString() + ": " + fileUploader.FtpFileInfo.Name + " - " + e.ProgressPercentage + "%");
                _lastUploadProgress = e.ProgressPercentage / 10;
            }
        }

        public string GetURI(string ipAddress)
        {
            string fileToUpload = this.RemoteFolder + "/" + RemoteFile;
            fileToUpload = fileToUpload.Replace("//", "/");

            if (ipAddress != null)
            {
                fileToUpload = ipAddress + "//" + fileToUpload;
                fileToUpload = fileToUpload.Replace("//", "/");
                fileToUpload = "ftp://" + fileToUpload;
            }
            return fileToUpload;
        }

        /// <summary>
        /// Shows the stored removeFirst field rather than the RemoveFirst property, so the
        /// jnior.ini override does not appear; reading Version here may read the local file.
        /// </summary>
        public override string ToString()
        {
            return "File Transfer: Local File=" + LocalFile + ", URI=" + GetURI(null) + ", Remove First=" + removeFirst.ToString() + ", Version=" + Version;
        }

        /// <summary>
        /// No checks are made, so this step never cancels validation.
        /// </summary>
        public override void Validating(System.ComponentModel.CancelEventArgs e)
        {
        }
/// <summary>
/// verify uploaded the new file
/// </summary>
/// <param name="jniorUpdate"></param>
        public override bool Verify(JniorUpdate jniorUpdate)
        {
              // Verify works with the JniorUpdate already stored on this object by Execute or
              // GetVersion; the jniorUpdate argument is not assigned.
              if (string.IsNullOrEmpty(LocalFile))
            {
                JniorUpdate.ReportError("Local File was not defined.  Skipping step");
                return false;
            }

            
            FileInfo localFile = new FileInfo(GetFullLocalFileName());
            if (!localFile.Exists)
            {
                JniorUpdate.ReportError(localFile.FullName + " does not exist");
                return false;
            }
            FileLogger.Info(this.JniorUpdate.IPAddress.ToString(), "FtpLoadProperty:Verify :: " + localFile.FullName + " exists? " + localFile.Exists.ToString());

            FtpFileInfo ftpFileInfo = new FtpFileInfo();
            ftpFileInfo.ParentDirectory = "/%2f" + this.RemoteFolder;
            ftpFileInfo.Name = this.RemoteFile;
            ftpFileInfo.Size = (int)localFile.Length;

            FtpDownload ftpDownload = new FtpDownload(this.JniorUpdate.IPAddress.ToString(), ftpFileInfo);
            ftpDownload.Credentials = this.JniorUpdate.Credentials;
            ftpDownload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(ftpVerifyDownload_ProgressChanged);
            ftpDownload.RequestCredentials += new Delegates.RequestCredentialsHandler(RequestCredentials);
            ftpDownload.DownloadFiles();

            // Waits only on IsBusy, with no completion handler or cancel check, then hashes and
            // deletes the temp copy.
            while (ftpDownload.IsBusy)
                System.Threading.Thread.Sleep(1000);

            string downloadedFileMD5 = GetMD5HashFromFile(ftpDownload.TempFileName);
            File.Delete(ftpDownload.TempFileName);

            String localFileMD5 = GetMD5HashFromFile(localFile.FullName);

            // Both hashes are lowercase; a mismatch is reported as information rather than as an
            // error and returns false.
            if (!downloadedFileMD5.Equals(localFileMD5))
            {
                this.JniorUpdate.ReportInformation(ftpFileInfo.ParentDirectory + "/" + ftpFileInfo.Name + " Verify Failed!");
                return false;
            }
            else
            {
                this.JniorUpdate.ReportInformation(ftpFileInfo.ParentDirectory + "/" + ftpFileInfo.Name + " Verified!");
                return true;
            }
        }


        void ftpVerifyDownload_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

}
