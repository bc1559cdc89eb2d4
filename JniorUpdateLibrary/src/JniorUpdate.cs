/*
 * Runs an update of one networked unit on a background worker. OpenUpdate turns the XML loader
 * file into a list of steps and links each step back to this updater. OnDoWork then runs the steps
 * in order, giving each up to three attempts and asking the GetShouldPerformStep handler first
 * whether it should run at all. Steps reach the unit through the lazily built Telnet and FtpClient
 * properties, which share the unit's IP address and Credentials and ask the host for new
 * credentials through RequestCredentials. If PreserveDevicesFile is set, the unit's device file is
 * fetched by FTP before the steps run and put back afterwards if it has gone missing. If
 * DoUploadVerify is set, the files recorded in _verify are downloaded again and checked by MD5,
 * and all progress and errors go out through the Information event and the file log.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Xml.Serialization;
using System.IO;
using JniorUpdateLibrary.LoaderTypes;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Tar;
using System.Collections;
using JniorUpdateLibrary.FTP;
using System.Security.Cryptography;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;

namespace JniorUpdateLibrary
{
    /// <summary>
    /// Derives from BackgroundWorker so that Update can start the step run with RunWorkerAsync and
    /// the work itself runs in the OnDoWork override; the constructor turns on progress reporting
    /// and cancellation, which that override and ReportError rely on.
    /// </summary>
    public class JniorUpdate :System.ComponentModel.BackgroundWorker
    {
        /// <summary>
        /// Used to delegate when a cpecific step gets executed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="prop"></param>
        /// <returns></returns>
        public delegate bool GetShouldPerformStepHandler(object sender, LoaderTypes.LoadProperty prop);
        /// <summary>
        /// A step runs only when a handler is attached and returns true for that step; with no
        /// handler attached, every step is reported as skipped and none is executed.
        /// </summary>
        public event GetShouldPerformStepHandler GetShouldPerformStep;
        public delegate void ErrorHandler(object sender, string error);
        /// <summary>
        /// Set to true only at the end of a run in which every executed step succeeded; nothing
        /// here resets it to false, so it stays true if the same object is reused.
        /// </summary>
        private bool _updateComplete = false;
        public bool _rebootNeeded = false;
        /// <summary>
        /// Number of attempts per step; OnDoWork counts _retries down from RETRY_COUNT - 1 to 0, so
        /// with 3 the progress text reads attempt 1 of 3, 2 of 3, 3 of 3.
        /// </summary>
        private const int RETRY_COUNT = 3;
        /// <summary>
        /// Shared state between the retry loop and ReportError(string): it holds how many attempts
        /// remain after the current one, and ReportError uses it to turn an error into plain
        /// information while retries are still left.
        /// </summary>
        private int _retries;
        public bool _couldNotConnect = false;
        private DateTime _updateStartTime = DateTime.Now;
        public bool _connectionReady = false;
        public bool _loginReady = false;
        /// <summary>
        /// Stays at -1 until GetVersions or OnDoWork uses it as the index into _loadProps.Steps for
        /// the step in progress; both leave it at Steps.Count when they finish normally.
        /// </summary>
        private int _currentStepIndex = -1;
        private LoaderTypes.LoadProperty _currentProperty;
        private static Hashtable _filesUnpackedHash = new Hashtable();
        public string TEMP_FOLDER;
        public string TEMP_FILES_FOLDER;
        public bool _cancelJnior = false;
        /// <summary>
        /// Maps a remote file to the MD5 text it is expected to have. It is read only after all
        /// steps succeed and DoUploadVerify is true, and it is compared against GetMD5HashFromFile
        /// output by exact string match, so values must be lowercase hex.
        /// </summary>
        public Dictionary<FtpFileInfo, string> _verify = new Dictionary<FtpFileInfo, string>();
        /// <summary>
        /// Filled by OpenUpdate; GetSteps, GetVersions and OnDoWork all read Steps from it, and
        /// OnDoWork throws if it or its Steps list is still null.
        /// </summary>
        public LoadProperties _loadProps;

        #region PROPERTIES
        /// <summary>
        /// Holds the construction time until OnDoWork starts, which resets it to the moment the
        /// worker run begins.
        /// </summary>
        public DateTime UpdateStartTime
        {
            get { return _updateStartTime; }
        }

        /// <summary>
        /// Set just before the step's skip check, so it can name a step that is then skipped; it
        /// keeps the last step handled after the run ends.
        /// </summary>
        public LoaderTypes.LoadProperty CurrentProperty
        {
            get { return _currentProperty; }
        }
        
        private bool _forceUpload = false;
        public bool ForceUpload
        {
            get { return _forceUpload; }
            set { _forceUpload = value; }
        }

        private bool _fileComparison = false;
        public bool FileComparison
        {
            get { return _fileComparison; }
            set { _fileComparison = value; }
        }

        private bool _doUploadVerify = false;
        public bool DoUploadVerify
        {
            get { return _doUploadVerify; }
            set { _doUploadVerify = value; }
        }

        /// <summary>
        /// Determines if the device file packaged as part of the update should be
        /// preserved or if you want to use the blank one on the jnior
        /// </summary>
        private bool _preserveDevicesFile = false;
        /// <summary>
        /// When true, OnDoWork looks for the unit's device file before any step runs and downloads
        /// it. After the steps, it uploads that copy again only if the updated unit no longer lists
        /// a device file.
        /// </summary>
        public bool PreserveDevicesFile
        {
            get { return _preserveDevicesFile; }
            set { _preserveDevicesFile = value; }
        }

        private IPAddress _ipAddress = null;
        public IPAddress IPAddress
        {
            get { return _ipAddress; }
        }

        /// <summary>
        /// Used by the Telnet connection, the FtpClient and every FtpDownload and FtpUpload built
        /// in OnDoWork. FtpClient takes the value only when it is first created, so assigning a new
        /// object later does not reach an FtpClient that already exists.
        /// </summary>
        private NetworkCredential _credentials = null;
        public NetworkCredential Credentials
        {
            get { return _credentials; }
            set { _credentials = value; }
        }

        /// <summary>
        /// Cached connection returned by the Telnet property; it is rebuilt whenever it is null or
        /// reports that it is not connected.
        /// </summary>
        private TelnetClient _telnet = null;
        private int _connectRetryCount = 2;
        /// <summary>
        /// Connects again on demand. Each attempt is padded to a 15-second slot, and attempts
        /// continue until a two-minute deadline, so if each connect fails quickly there are about
        /// eight attempts before the getter throws.
        /// </summary>
        public TelnetClient Telnet
        {
            get
            {
                string ipAddress = IPAddress.ToString();
                // Standard Telnet port; the unit address is always taken from the IPAddress
                // property.
                int port = 23;
                bool connected = false;
                // See if we already have a connection
                if (_telnet == null || !_telnet.Connected)
                {
                    int tryCount = 0;
                    // Overall deadline for all attempts; it is checked only at the end of each
                    // loop pass, so a slow final Connect can run past it.
                    DateTime finishTime = DateTime.Now.AddMinutes(2);
                    do
                    {
                        // Marks the end of this attempt's 15-second slot, used below to pace
                        // failed attempts.
                        DateTime loopTime = DateTime.Now.AddSeconds(15);
                        try
                        {
                            Evraria.FileLogger.Info("JniorUpdate " + IPAddress.ToString(), "+++ CREATING TELNET CLIENT +++");
                            ReportInformation("Establishing Telnet Connection");
                            // Create the new one
                            _telnet = new TelnetClient(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                            // Every new client gets its own handlers, so credential prompts and
                            // the client's status messages from this connection reach this
                            // updater's host.
                            _telnet.RequestCredentials += new Delegates.RequestCredentialsHandler(_telnet_RequestCredentials);
                            _telnet.Information += new Delegates.InformationHandler(_telnet_Information);
                            Evraria.FileLogger.Info("JniorUpdate " + IPAddress.ToString(), "Telnet trying to connect to " + ipAddress + ":" + port + " attempt " + (tryCount + 1));
                            // Connect returning false counts as a failed attempt; the half-made
                            // client is closed before waiting. An exception is only reported and
                            // logged, then paced the same way.
                            if (_telnet.Connect(ipAddress, port, Credentials))
                            {
                                connected = true;
                                _connectRetryCount = 5;
                                break;
                            }
                            else
                            {
                                TelnetClose();
                            }
                        }
                        catch (Exception e)
                        {
                            ReportInformation("Could not establish telnet connection");
                            Evraria.FileLogger.Error(this.IPAddress.ToString(), ExceptionDetail.GetInfo(e));
                        }
                        // WE COULD NOT CONNECT, JUST WAIT A WHILE
                        if (!connected)
                        {
                            // Sleeps only for what is left of the 15-second slot. For example, a
                            // failure after 4 s sleeps about 11 s, while an attempt that took 20 s
                            // gives a negative value and no sleep.
                            int remainingMs = (int)loopTime.Subtract(DateTime.Now).TotalMilliseconds;
                            if (remainingMs > 0) System.Threading.Thread.Sleep(remainingMs);
                        }
                    } while (!connected && DateTime.Now < finishTime);

                    // Reached only after the two-minute deadline passes without a connection;
                    // callers inside OnDoWork's try block see this as a failed step or a failed
                    // run.
                    if (!connected)
                    {
                        throw new Exception("Could not establish telnet connection");
                    }

                }
                return _telnet;
            }
        }

        /// <summary>
        /// Passes client messages on with their own level but drops those at the Off level, which
        /// never reach the host from this path.
        /// </summary>
        void _telnet_Information(object sender, InformationEventArgs args)
        {
            if (args.Level != SourceLevels.Off)
            {
                ReportInformation(args.Message, args.Level);
            }
        }

        /// <summary>
        /// Asks the host through PromptLogin. On approval it hands back the current Credentials,
        /// which the host may have replaced; otherwise it returns null so the client has no
        /// credentials to use.
        /// </summary>
        NetworkCredential _telnet_RequestCredentials(object sender)
        {
            if (PromptLogin())
            {
                return Credentials;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Closes the current client but leaves _telnet set. It is called between retry attempts
        /// and at the end of every run that does not return early on cancellation.
        /// </summary>
        public void TelnetClose()
        {
            if (_telnet != null)
            {
                Evraria.FileLogger.Info("JniorUpdate " + IPAddress.ToString(), "--- CLOSING TELNET CLIENT ---");
                _telnet.Close();
            }
        }
        private FTP.FtpClient _ftpClient = null;
        /// <summary>
        /// Built once on first use from the unit address and the Credentials of that moment, then
        /// returned unchanged on every later access; it is never closed or rebuilt here.
        /// </summary>
        public FtpClient FtpClient
        {
            get
            {
                if (_ftpClient == null)
                {
                    Evraria.FileLogger.Info("JniorUpdate " + IPAddress.ToString(), "+++ CREATING FTP CLIENT +++");
                    _ftpClient = new JniorUpdateLibrary.FTP.FtpClient(IPAddress.ToString());
                    _ftpClient.Credentials = Credentials;
                    _ftpClient.RequestCredentials += new JniorUpdateLibrary.FTP.FtpClient.RequestCredentialsHandler(_ftpClient_RequestCredentials);
                }
                return _ftpClient;
            }
        }
        /// <summary>
        /// Returns a list of steps from the JniorUpdate
        /// </summary>
        /// <param name="T">The type of step</param>
        /// <returns></returns>
        public List<LoaderTypes.LoadProperty> GetSteps(Type T)
        {
            List<LoaderTypes.LoadProperty> list = new List<LoadProperty>();
            foreach (LoaderTypes.LoadProperty prop in _loadProps.Steps)
            {
                if (prop.GetType() == T) list.Add(prop);
            }
            return list;
        }

        /// <summary>
        /// Ignores both arguments and simply passes the host's RequestCredentials answer back to
        /// the FTP client; with no handler attached it reports false.
        /// </summary>
        bool _ftpClient_RequestCredentials(string ipAddress, System.Net.NetworkCredential credentials)
        {
            if (RequestCredentials != null)
            {
                return RequestCredentials(this);
            }
            else
                return false;
        }
        public delegate bool RequestCredentialsHandler(object sender);
        public event RequestCredentialsHandler RequestCredentials;
        #endregion
        #region EVENTS
        public event Delegates.InformationHandler Information;
        public void ReportInformation(string message)
        {
            ReportInformation(message, System.Diagnostics.SourceLevels.Information);
        }
        /// <summary>
        /// The level controls only the file log: messages at the Off level skip the log but are
        /// still raised to Information listeners with that level.
        /// </summary>
        public void ReportInformation(string message, System.Diagnostics.SourceLevels level)
        {
            if (level != System.Diagnostics.SourceLevels.Off)
            {
                Evraria.FileLogger.Info(this.IPAddress.ToString(), message);
            }
            if (Information != null)
            {
                Information(this, new InformationEventArgs(message, level));
            }
        }
        public event ErrorHandler Error;
        /// <summary>
        /// Chooses how to report from _retries, the countdown of OnDoWork's retry loop: above zero,
        /// the message goes out only as information; at zero or below, it is reported as an error
        /// without cancelling the worker.
        /// </summary>
        public void ReportError(string error)
        {
            if (_retries > 0)
            {
                ReportInformation(error);
            }
            else
                ReportError(error, false);
        }
        /// <summary>
        /// With stop set, cancellation is requested first. OnDoWork notices it only at its next
        /// CancellationPending check, which comes before the next step or the next attempt, not
        /// during a running step.
        /// </summary>
        public void ReportError(string error, bool stop)
        {
            if (stop)
            {
                CancelAsync();
            }
            ReportInformation(error, System.Diagnostics.SourceLevels.Error);
            Evraria.FileLogger.Error(this.IPAddress.ToString(), error);
        }
        #endregion

        /// <summary>
        /// Chains to the two-argument constructor with a fixed default credential pair.
        /// </summary>
        public JniorUpdate(IPAddress ipAddress)
            : this(ipAddress, new NetworkCredential("jnior", "jnior"))
        {
        }
       
        public JniorUpdate(IPAddress ipAddress, NetworkCredential credentials)
        {
            _ipAddress = ipAddress;
            _credentials = credentials;
            // Subscribes to the process-wide UnhandledException event, so unhandled exceptions
            // from any thread in the app domain are reported through this unit's Information event
            // and log.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // Both flags must be set: BackgroundWorker throws InvalidOperationException from
            // ReportProgress and CancelAsync when the matching flag is off, and OnDoWork and
            // ReportError call them.
            this.WorkerReportsProgress = true;
            this.WorkerSupportsCancellation = true;
        }
        /// <summary>
        /// Sets only TEMP_FOLDER; TEMP_FILES_FOLDER keeps whatever value it had.
        /// </summary>
        public void SetTempFolder(string tempFolder)
        {
            TEMP_FOLDER = tempFolder;
        }
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ReportInformation("UNHANDLED EXCEPTION: " + ExceptionDetail.GetInfo((Exception)e.ExceptionObject));
        }
        /// <summary>
        /// Synchronous Opening of Loader file
        /// </summary>
        /// <param name="loaderFilePath"></param>
        /// <returns>Returns true if the open was successful</returns>
        public bool OpenUpdate(string loaderFilePath)
        {

            Evraria.AppLog.Info("Update File " + loaderFilePath);
            // A missing file throws instead of returning false, so true is the only value that
            // comes back; callers that test the result still need to catch exceptions.
            FileInfo fi = new FileInfo(loaderFilePath);
            if (fi.Exists)
            {
                FileInfo info = new FileInfo(loaderFilePath);
                Evraria.FileLogger.Info(this.IPAddress.ToString(), "Loader file Exists? " + info.Exists.ToString());
                ReportInformation("Opening Update");
                // Create the serializer and read in the _loadProps
                Evraria.FileLogger.Info(this.IPAddress.ToString(), "Opening Loader: " + loaderFilePath);
                try
                {
                    // FileShare.ReadWrite lets the loader file be read even while another process
                    // holds it open for writing.
                    using (FileStream fs = new FileStream(loaderFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // LoadProperty is passed as an extra known type so the serializer can
                        // handle the items in the Steps list.
                        XmlSerializer xmls = new XmlSerializer(typeof(LoaderTypes.LoadProperties), new Type[] { typeof(LoaderTypes.LoadProperty) });
                        _loadProps = (LoaderTypes.LoadProperties)xmls.Deserialize(fs);
                    }
                    // Every step is linked back to this updater before any step can run, whether
                    // the run goes through OnDoWork or GetVersions.
                    foreach (LoaderTypes.LoadProperty prop in _loadProps.Steps)
                    {
                        prop.JniorUpdate = this;
                    }
                }
                catch (Exception e)
                {
                    Evraria.AppLog.Error("Error opening loader file " + loaderFilePath, e);
                    // The real cause is kept only in the app log; callers get a generic exception
                    // without the inner one.
                    throw new Exception("Error opening loader file");
                }
            }//if(file exists)
            else
            {
                throw new Exception("Spcified file: " + loaderFilePath + " does not exist");
            }
            return true;
        }
        /// <summary>
        /// This method begins the update process on this JNiorUpdate (this)
        /// using a bakcground thread and BackgroundWorker
        /// </summary>
        /// <param name="loaderFilePath"></param>
        public void Update(string loaderFilePath)
        {
            try
            {
                // The loader file is parsed on the caller's thread, so a bad or missing file
                // throws here rather than in RunWorkerCompleted. RunWorkerAsync also throws
                // InvalidOperationException if a run is still busy.
                if (OpenUpdate(loaderFilePath))
                {
                    RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                Evraria.FileLogger.Error(this.IPAddress.ToString(), ExceptionDetail.GetInfo(e));
                throw e;
            }
        }
        /// <summary>
        /// Hashes the whole file and returns the digest as lowercase hex, two characters per byte
        /// from the x2 format. For example, bytes 0x0A 0xFF become "0aff", and a 16-byte MD5 gives
        /// 32 characters.
        /// </summary>
        protected string GetMD5HashFromFile(string fileName)
        {
            FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MD5 md5 = new MD5CryptoServiceProvider();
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
        /// This method retrieves the currently running versions of the packaged jars
        /// and puts them into the respective steps
        /// </summary>
        /// <param name="loaderFilePath"></param>
        public void GetVersions(string loaderFilePath)
        {
            try
            {
                if (OpenUpdate(loaderFilePath))
                {
                    // Ok Now we gonna do it
                    for (_currentStepIndex = 0; _currentStepIndex < _loadProps.Steps.Count; _currentStepIndex++)
                    {
                        LoadProperty prop = _loadProps.Steps[_currentStepIndex];
                        // A step that cannot read its version is only logged, so one failure does
                        // not stop the versions of the remaining steps from being collected.
                        try
                        {
                            prop.GetVersion(this);
                        }
                        catch (Exception e1)
                        {
                            Evraria.FileLogger.Error(this.IPAddress.ToString(), ExceptionDetail.GetInfo(e1));
                        }
                        Evraria.FileLogger.Info(this.IPAddress.ToString(), prop.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Evraria.FileLogger.Error(this.IPAddress.ToString(), ExceptionDetail.GetInfo(e));
                throw e;
            }
        }
        /// <summary>
        /// Does the actual update, is executed by the BackgroundWorker
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            Evraria.AppLog.Info("Running update thread for " + _ipAddress);
            // Reset here so UpdateStartTime measures the worker run rather than the object's life.
            _updateStartTime = DateTime.Now;
            // Both stay null unless the preserve phase finds and downloads a device file; the
            // phase after the steps runs only when downloadedDeviceFile is set.
            string downloadedDeviceFile = null;
            string deviceFileName = null;
            StringBuilder sb = new StringBuilder();

            bool success = false;
            // The base method raises the DoWork event, so any externally attached handlers run
            // before this update logic.
            base.OnDoWork(e);

            // Thrown outside the try block, so no failure message is reported and Telnet is not
            // touched; BackgroundWorker hands the exception to RunWorkerCompleted as Error.
            if (_loadProps == null || _loadProps.Steps == null)
            {
                throw new Exception("Invalid Loader File: Contained invalid steps");
            }
            // Stays empty unless one of the catch blocks below fills it; on failure it becomes the
            // text of the exception thrown at the end.
            string message_error_failed = string.Empty;

            // log all the steps
            try
            {
                // Logs every step before anything runs; a step whose ToString throws is logged as
                // an error and does not stop the run.
                for (int i = 0; i < this._loadProps.Steps.Count; i++)
                {
                    try
                    {
                        LoadProperty aProp = this._loadProps.Steps[i];
                        Evraria.FileLogger.Info(this.IPAddress.ToString(), aProp.ToString());
                    }
                    catch (Exception e2)
                    {
                        Evraria.FileLogger.Error(this.IPAddress.ToString(), ExceptionDetail.GetInfo(e2));
                    }
                }
                if (PreserveDevicesFile)
                {
                    // First we need to find out what the device file is named on the Jnior
                    // and see if it exists
                    // So we'll run an 'ls /'
                    ReportInformation("Searching for existing device file");
                    // Reading Telnet here may connect first, and it throws after about two minutes
                    // of failed attempts; that exception lands in the general catch below and
                    // fails the run before any step executes.
                    Telnet.Send("ls /\r\n");
                    sb = new StringBuilder();
                    
                    // ScanToPrompt gathers the listing text into sb until the prompt; a false
                    // result only skips preservation and the steps still run.
                    if (!Telnet.ScanToPrompt(">", sb))
                    {
                        ReportInformation("Could not list directory when searching for devices files");
                    }
                    else
                    {
                        string foundDeviceFile = null;
                        string[] lines = sb.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.None);
                        // We are looking for line containing only "%2f???device????.csv"
                        // lets look for something with device in it and .csv
                        foreach (string line in lines)
                        {
                            // The first line that contains both substrings wins, and matching is
                            // case-sensitive, so for example a line reading "Device.CSV" would not
                            // match.
                            if (line.Contains("device") && line.Contains(".csv"))
                            {
                                foundDeviceFile = line.Replace("\r\n", "").Trim();
                                break;
                            }
                        }
                        if (foundDeviceFile != null)
                        {
                            deviceFileName = foundDeviceFile;
                            //We found the list lets download it
                            ReportInformation("Downloading existing device file: " + foundDeviceFile);
                            FtpFileInfo finfo = new FtpFileInfo();
                            finfo.Name = foundDeviceFile;
                            finfo.ParentDirectory = "/%2f";
                            // DownloadFiles starts the transfer in the background; the loop below
                            // polls IsBusy once a second, calling DoEvents between polls, until
                            // the file is fetched.
                            FtpDownload dl = new FtpDownload(IPAddress.ToString(), finfo);
                            dl.Credentials = this.Credentials;
                            
                            dl.DownloadFiles();
                            
                            while (dl.IsBusy)
                            {
                                Thread.Sleep(1000);
                                Application.DoEvents();
                            }
                            downloadedDeviceFile = Path.Combine(Path.GetTempPath(), IPAddress.ToString());
                            downloadedDeviceFile = Path.Combine(downloadedDeviceFile, foundDeviceFile);
                            
                            dl.SaveAs(downloadedDeviceFile);
                        }
                    }
                }
                for (int i = 0; i < this._loadProps.Steps.Count; i++)
                {
                    try
                    {
                        LoadProperty aProp = this._loadProps.Steps[i];
                    }
                    catch (Exception e2)
                    {
                        Evraria.FileLogger.Error(this.IPAddress.ToString(), ExceptionDetail.GetInfo(e2));
                    }
                }

                // for each step, do it assuming it is of type JCommand
                bool firstExecutedStep = true;
                _currentStepIndex = 0;
                // Cancellation is checked before each step and again before each attempt, so a
                // request takes effect only between them. It sets e.Cancel and returns at once,
                // skipping the verify, device-file and final Telnet close phases.
                while (_currentStepIndex < this._loadProps.Steps.Count)
                {
                    Evraria.AppLog.Debug("Should we cancel? " + CancellationPending);
                    if (CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Set the property
                    LoadProperty prop = this._loadProps.Steps[_currentStepIndex];
                    _currentProperty = prop;

                    if (!(GetShouldPerformStep != null && GetShouldPerformStep(this, prop)))
                    {
                        ReportInformation("Step Skipped");
                        _currentStepIndex++;
                        continue;
                    }
                    bool stepSuccess = false;
                    // _retries counts 2, 1, 0 while the message shows attempt 1, 2, 3; ReportError
                    // reads the same field to decide whether an error is final.
                    for (_retries = RETRY_COUNT - 1; _retries >= 0; _retries--)
                    {
                        if (CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        ReportInformation(prop.ToString() + "   attempt " + (RETRY_COUNT - _retries) + " of " + RETRY_COUNT);

                        try
                        {
                            if (CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }
                            // A false result on a non-final attempt starts the next attempt at
                            // once with no pause; on the final attempt the thrown exception is
                            // handled by the general catch below.
                            stepSuccess = prop.Execute(this);
                            if (stepSuccess)
                            {
                                break;
                            }
                            else if (_retries == 0)
                            {
                                throw new Exception("Step Failed");
                            }

                        }
                        catch (UpdateFailedException ee1)
                        {
                            // UpdateFailedException skips the remaining attempts and goes straight
                            // to the outer handler, which uses its message as the run's failure
                            // text.
                            throw ee1;
                        }
                        catch (Exception e1)
                        {
                            Evraria.FileLogger.Error(this.IPAddress.ToString(), ExceptionDetail.GetInfo(e1));
                            // Before the last attempt the failure is announced as a retry; on the
                            // last one ReportError sees _retries at zero and reports a real error.
                            if (_retries > 0)
                            {
                                ReportInformation(prop.Name + " failed, retrying...");
                            }
                            else
                            {
                                ReportError(prop.Name + " failed!");
                            }
                            // Every caught failure closes Telnet and waits 5 s, so the next
                            // attempt, or the next step after the last one, starts from a closed
                            // connection.
                            TelnetClose();
                            Thread.Sleep(5000);
                        }
                    }//for(retries)
                    // success takes the first executed step's result and is then ANDed with each
                    // later one; because a failed step throws just below, every step that reaches
                    // this point has succeeded.
                    if (firstExecutedStep)
                    {
                        success = stepSuccess;
                        firstExecutedStep = false;
                    }
                    else
                        success &= stepSuccess;
                    // Step failed after our retries, fail out complete update
                    if (!stepSuccess)
                    {
                        // Caught by the general handler below, which replaces this text with
                        // "Update Failed!" as the run's failure message.
                        throw new Exception("Update Failed");
                    }
                    _currentStepIndex++;
                }//while(step index < steps count)
                // Runs only after every step has succeeded; each recorded file is downloaded
                // again, hashed and deleted locally.
                if (DoUploadVerify)
                {
                    foreach (KeyValuePair<FtpFileInfo, string> kvPair in _verify)
                    {
                        FtpFileInfo finfo = kvPair.Key;
                        string md5sum = kvPair.Value;
                        FtpDownload ftpVerifyDownload = new FtpDownload(IPAddress.ToString(), finfo);
                        ftpVerifyDownload.Credentials = this.Credentials;
                        ftpVerifyDownload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(ftpVerifyDownload_ProgressChanged);

                        ftpVerifyDownload.DownloadFiles();

                        // Unlike the device-file downloads, this wait polls IsBusy once a second
                        // without calling DoEvents.
                        while (ftpVerifyDownload.IsBusy)
                        {
                            Thread.Sleep(1000);
                        }
                        string fileMd5ToCompare = GetMD5HashFromFile(ftpVerifyDownload.TempFileName);
                        // Done with it delete it, we don't need it
                        File.Delete(ftpVerifyDownload.TempFileName);
                        // Exact, case-sensitive string comparison. A mismatch is only reported as
                        // information and does not fail the run or stop the remaining checks.
                        if (!fileMd5ToCompare.Equals(md5sum))
                        {
                            ReportInformation(finfo.ParentDirectory + "/" + finfo.Name + " Verify Failed!");
                        }
                        else
                        {
                            ReportInformation(finfo.ParentDirectory + "/" + finfo.Name + " Verified!");
                        }
                    }//foreach(verification)
                }//if (verify)
                // Runs only if the preserve phase downloaded a device file; it checks whether the
                // updated unit still lists one in its root.
                if (downloadedDeviceFile != null)
                {
                    ReportInformation("Since a devices file was downloaded locally we are waiting for cinema to start up and see if our local file needs to be uploaded");
                    // The two-minute pause runs on the worker thread and cannot be cut short by a
                    // cancel request.
                    Thread.Sleep(120 * 1000);
                    ReportInformation("Searching for existing device file");
                    Telnet.Send("ls /\r\n");
                    sb = new StringBuilder();
                    if (!Telnet.ScanToPrompt(">", sb))
                    {
                        ReportInformation("Could not list directory when searching for devices files");
                    }
                    else
                    {
                        string foundDeviceFile = null;
                        string[] lines = sb.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.None);
                        // We are looking for line containing only "%2f???device????.csv"
                        // lets look for something with device in it and .csv
                        foreach (string line in lines)
                        {
                            if (line.Contains("device") && line.Contains(".csv"))
                            {
                                foundDeviceFile = line.Replace("\r\n", "").Trim();
                                break;
                            }
                        }
                        // The unit lists no device file, so the saved copy is uploaded under the
                        // name it had before the update; if the unit still has one, nothing is
                        // uploaded.
                        if (foundDeviceFile == null)
                        {
                            // Need to re upload the device file that we downloaded
                            ReportInformation(" A devices file does not exist on the JNIOR  Upload " + deviceFileName);
                            FtpFileInfo finfo = new FtpFileInfo();
                            finfo.Name = deviceFileName;
                            finfo.ParentDirectory = "/%2f";
                            // The upload goes to the same remote folder the file was downloaded
                            // from, using the current Credentials.
                            FtpUpload ftpUploadRebooter = new FtpUpload(IPAddress.ToString(), finfo);
                            ftpUploadRebooter.Credentials = this.Credentials;

                            // START UPLOAD TOO
                            ftpUploadRebooter.UploadFile(downloadedDeviceFile);

                            // WAIT WHILE WORKER THREAD IS RUNNING
                            while (ftpUploadRebooter.IsBusy)
                            {
                                Thread.Sleep(1000);
                                System.Windows.Forms.Application.DoEvents();
                            }
                            // Lists the root again to confirm the upload; the forced reboot is
                            // sent only if a device file now appears, followed by a 5-second pause
                            // before the run continues.
                            ReportInformation("Searching for existing device file");
                            Telnet.Send("ls /\r\n");
                            sb = new StringBuilder();
                            if (!Telnet.ScanToPrompt(">", sb))
                            {
                                ReportInformation("Could not list directory when searching for devices files");
                            }
                            else
                            {
                                foundDeviceFile = null;
                                lines = sb.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.None);
                                // We are looking for line containing only "%2f???device????.csv"
                                // lets look for something with device in it and .csv
                                foreach (string line in lines)
                                {
                                    if (line.Contains("device") && line.Contains(".csv"))
                                    {
                                        foundDeviceFile = line.Replace("\r\n", "").Trim();
                                        break;
                                    }
                                }
                                if (foundDeviceFile == null)
                                {
                                    ReportInformation("Device file still does not exist");
                                }//if(device file not found after upload)
                                else
                                {
                                    Telnet.Send("reboot -f\r\n");
                                    Thread.Sleep(5 * 1000);
                                }
                            }
                        }//if(device file does not exist)
                        else
                        {
                            ReportInformation("Device File exists");
                        }
                    }
                    // The local copy is removed whether or not it was uploaded again.
                    if (File.Exists(downloadedDeviceFile))
                        File.Delete(downloadedDeviceFile);
                }
                // success is false only if no step was executed, because any failed step has
                // already thrown.
                if (success)
                {
                    _updateComplete = true;
                }
                else
                {
                    Evraria.FileLogger.Info(this.IPAddress.ToString(), "Update Failed");
                    ReportError("Update Failed");
                }
            }
            catch (UpdateFailedException ue)
            {
                // This exception's message is kept as the failure text but is not logged or
                // reported here; the host sees it through the final report and the rethrow.
                message_error_failed = ue.Message;
                success = false;
            }
            catch (Exception ex)
            {
                // Every other failure is logged in full and reported through ReportError, which
                // reads _retries to choose the report level.
                message_error_failed = "Update Failed!";
                Evraria.FileLogger.Error(this.IPAddress.ToString(), ExceptionDetail.GetInfo(ex));
                ReportError(ExceptionDetail.GetInfo(ex));
                success = false;
            }
            // Reached after both success and failure, but not after an early return for
            // cancellation.
            TelnetClose();
            // Success ends the run at 100 percent. On failure the exception leaves OnDoWork, and
            // BackgroundWorker passes it to RunWorkerCompleted as Error.
            if (success)
            {
                ReportProgress(100);
            }
            else
            {
                this.ReportInformation(message_error_failed);
                throw new Exception(message_error_failed);
            }
            System.Windows.Forms.Application.DoEvents();
        }
        /// <summary>
        /// Turns each progress event of a verify download into an information message naming the
        /// remote file and its percentage.
        /// </summary>
        void ftpVerifyDownload_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            FtpDownload ftpDown = (FtpDownload)sender;
            ReportInformation("Verify Downloading " + ftpDown.GetFileInfo().Name + " - " + e.ProgressPercentage + "%");
        }

        void ftpUploadRebooter_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            FtpUpload ftpUploadRebooter = (FtpUpload)sender;
            ReportInformation("Uploading " + ftpUploadRebooter.FtpFileInfo.Name + " - " + e.ProgressPercentage + "% to " + IPAddress.ToString());
        }
        /// <summary>
        /// Shared by the Telnet and FTP credential paths. true means the host approved and the
        /// current Credentials should be used; with no handler attached it returns false.
        /// </summary>
        public bool PromptLogin()
        {
            if (RequestCredentials != null)
            {
                return RequestCredentials(this);
            }
            else
            {
                return false;
            }
        }
    }
}
