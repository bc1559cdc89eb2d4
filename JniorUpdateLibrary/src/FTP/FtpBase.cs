using System;
using System.ComponentModel;
using System.Net;
using Evraria;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace JniorUpdateLibrary.FTP
{
    public class FtpBase : BackgroundWorker
    {
        /// <summary>
        /// Size of each read from the response stream.
        /// </summary>
        protected const int BUFFER_SIZE = 2048;

        protected FtpFileInfo m_ftpFileInfo = null;
        protected string _ipAddress = null;
        protected FtpWebRequest _request = null;

        public event Delegates.InformationHandler Information;

        protected void ReportInformation(string message)
        {
            ReportInformation(message, SourceLevels.Information);
        }

        /// <summary>
        /// Every message is written to the file log under "FTP &lt;address&gt;" before subscribers
        /// are notified, so messages are logged even when no one listens.
        /// </summary>
        protected void ReportInformation(string message, SourceLevels level)
        {
            FileLogger.Info("FTP " + _ipAddress.ToString(), message);
            if (Information != null)
            {
                Information(this, new InformationEventArgs(message, level));
            }
        }

        public event Delegates.RequestCredentialsHandler RequestCredentials;

        public NetworkCredential Credentials
        {
            get;
            set;
        }

        /// <summary>
        /// Replaces Credentials and returns true only when a handler returns non-null. It returns
        /// false when the handler declines or when no handler is attached, and in both cases the
        /// previous credentials are kept.
        /// </summary>
        protected bool GetCredentials()
        {
            if (RequestCredentials != null)
            {
                NetworkCredential credentials = RequestCredentials(this);
                if (credentials != null)
                {
                    Credentials = credentials; 
                }
                else
                {
                    return false;
                }
            }
            else 
            {
                ReportInformation("No Request Credentials event listener attached");
                return false;
            }

            return true;
        }

        public string IpAddress
        {
            get { return _ipAddress; }
        }

        /// <summary>
        /// The failure of the latest attempt, for callers that report it.
        /// </summary>
        public Exception LastError { get; protected set; }

        /// <summary>
        /// Both flags are needed: Download calls ReportProgress, which throws
        /// InvalidOperationException unless WorkerReportsProgress is set, and cancellation is read
        /// through CancellationPending.
        /// </summary>
        public FtpBase(string ipAddress)
        {
            _ipAddress = ipAddress;

            WorkerSupportsCancellation = true;
            WorkerReportsProgress = true;
        }

        protected string BuildUri()
        {
            string uri = "ftp://" + _ipAddress;
            // Removes a trailing slash that comes from the address, so the join below never
            // produces "//".
            uri = uri.Trim( '/' );
            if (m_ftpFileInfo.ParentDirectory != null)
            {
                m_ftpFileInfo.ParentDirectory = m_ftpFileInfo.ParentDirectory.Trim('/');
            }
            uri += "/";
            if (m_ftpFileInfo.ParentDirectory != null && !m_ftpFileInfo.ParentDirectory.Equals(string.Empty))
            {
                uri += m_ftpFileInfo.ParentDirectory.TrimStart('/');
            }
            if (!uri.EndsWith("/")) uri += "/";
            if (m_ftpFileInfo.Name != null && !m_ftpFileInfo.Name.Equals(string.Empty))
            {
                uri += m_ftpFileInfo.Name;
            }
            return uri;
        }
    }

    /// <summary>
    /// Runs a single file download; Complete, PercentComplete and TempFileName describe the latest
    /// attempt.
    /// </summary>
    public class FtpDownload : FtpBase
    {
        public int CurrentFilePos
        {
            get { return m_currentFilePos; }
        }

        public int PercentComplete
        {
            get { return _percentComplete; }
        }

        /// <summary>
        /// Bytes written so far in the current attempt; it is reset at the start of each attempt.
        /// </summary>
        private int m_currentFilePos = 0;
        private string m_tempFileName = null;
        private int _percentComplete = 0;
        /// <summary>
        /// Set by each download attempt and cleared by DownloadFiles; true also after a cancelled
        /// request.
        /// </summary>
        private bool m_complete = false;
        private bool _keepAlive = false;

        public FtpDownload(string ipAddress, FtpFileInfo ftpFileInfo) :
            base(ipAddress)
        {
            m_ftpFileInfo = ftpFileInfo;
        }

        public bool KeepAlive
        {
            set
            {
                _keepAlive = value;
            }
        }

        public string ParentDirectory
        {
            get
            {
                return m_ftpFileInfo.ParentDirectory;
            }
        }

        public FtpFileInfo GetFileInfo()
        {
            return m_ftpFileInfo;
        }

        public string Name
        {
            get
            {
                return m_ftpFileInfo.Name;
            }
        }

        public bool Complete
        {
            get { return m_complete; }
        }

        /// <summary>
        /// Clears Complete before starting, so a finished earlier run is not read as this one.
        /// RunWorkerAsync throws if the worker is already busy.
        /// </summary>
        public void DownloadFiles()
        {
            m_complete = false;
            RunWorkerAsync();
        }

        /// <summary>
        /// Opens the file with no sharing. It returns true only when the IOException message
        /// contains the in-use phrase; a free file, or any other error, gives false.
        /// </summary>
        public bool CheckIfFileIsBeingUsed(string fileName)
        {
            try
            {
                using (File.Open(fileName,
                    FileMode.Open, FileAccess.Read, FileShare.None)) { }
            }
            catch (IOException ex)
            {
                FileLogger.Error("FTP " + _ipAddress.ToString(), ExceptionDetail.GetInfo(ex));
                if (ex.Message.Contains("because it is being used by another process"))
                {
                    return true;
                }
            }
            return false;
        }

        public string TempFileName
        {
            get { return m_tempFileName; }
        }

        /// <summary>
        /// Save As
        /// </summary>
        public void SaveAs(string newFileName)
        {
            FileLogger.Info("FTP " + _ipAddress.ToString(), "Save As New File: " + newFileName);
            FileLogger.Info("FTP " + _ipAddress.ToString(), "Save As Temp File: " + m_tempFileName);
            if ( m_tempFileName != null && File.Exists(m_tempFileName) )
            {
                try
                {
                    DateTime start = DateTime.Now;
                    while (true)
                    {
                        try
                        {
                            FileInfo newFileInfo = new FileInfo(newFileName);
                            // Creates the missing destination folder first, because File.Copy does
                            // not create directories.
                            if (!newFileInfo.Directory.Exists)
                            {
                                newFileInfo.Directory.Create();
                            }
                            // Overwrites an existing destination file.
                            File.Copy(m_tempFileName, newFileName, true);
                            break;
                        }
                        catch (System.IO.IOException ie)
                        {
                            FileLogger.Error("FTP " + _ipAddress.ToString(), ExceptionDetail.GetInfo(ie));
                            if (ie.Message.Contains("because it is being used by another process") && DateTime.Now.Subtract(start).TotalSeconds < 10)
                            {
                                Thread.Sleep(1000);
                            }
                            else
                            {
                                throw ie;
                            }
                        }
                        catch (Exception e)
                        {
                            FileLogger.Error("FTP " + _ipAddress.ToString(), ExceptionDetail.GetInfo(e));
                            throw e;
                        }
                    }
                }
                catch (Exception e)
                {
                    FileLogger.Error("FTP " + _ipAddress.ToString(), ExceptionDetail.GetInfo(e));
                    throw e;
                }

                ReportInformation("File Saved as " + newFileName);

                if (m_tempFileName != null && File.Exists(m_tempFileName)) {
                    // Delete the temporary file
                    File.Delete(m_tempFileName);
                }
            }
            else
            {
                throw new Exception("File Download Not Completed");
            }
        }

        /// <summary>
        /// Cancels Downloading the file
        /// </summary>
        public new void CancelAsync()
        {
            base.CancelAsync();

            if (_request != null)
            {
                try
                {
                    _request.Abort();
                }
                catch (Exception) { }
            }
        }
        #region BackgroundWorker Event Handling Functions 

        /// <summary>
        /// Names the worker thread unless it already has a name, raises DoWork for any subscribers,
        /// then runs the download on the same thread.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = this.GetType().ToString();

            base.OnDoWork(e);
            Download();
        }


        #endregion

        #region Utility Functions

        /// <summary>
        /// Checks for cancellation before and after building the URI. It then tries up to three
        /// times, stopping at the first attempt that returns true. Each attempt gets a new
        /// temporary file, and m_tempFileName ends up pointing at the last one.
        /// </summary>
        public void Download() 
        {
            if (CancellationPending) return;

            // Build the URI String
            string uri = BuildUri();

            if (CancellationPending) return; 

            int attempts = 0;
            do
            {
                attempts++;
                ReportProgress(0, "Attempt " + attempts.ToString() + " Downloading " + uri);
                ReportInformation(" Attempt " + attempts.ToString() + " Downloading " + uri);
                // Path.GetTempFileName already returns a full path and creates an empty file, so
                // Path.Combine keeps that rooted path unchanged.
                m_tempFileName = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
                FileLogger.Info("FTP " + _ipAddress.ToString(), "Temp File: " + m_tempFileName);
                // The expected size drives the percentage; a size of 0 leaves the percentage at
                // its current value.
                m_complete = FtpGetFile(uri, m_tempFileName, m_ftpFileInfo.Size);
                if (!m_complete)
                    ReportInformation("Download Failed, Retry!");
            }
            while (!m_complete && attempts < 3);

            if (CancellationPending) return;
            
        }

        // Get the file
        private bool FtpGetFile(string uri, string localFile, int fileLength)
        {
            bool ret = false;

            try
            {
                #region FTP Request Properties

                ReportProgress(0, "Opening Connection");

                FtpWebRequest request = _request = (FtpWebRequest)WebRequest.Create(new Uri(uri));
                // With no credentials, this exception falls into the catch below and returns false
                // without asking the handler, so each retry fails the same way.
                if (Credentials == null) throw new Exception("Creadentials have not been defined");
                // Passive mode and binary transfer, so files arrive byte-for-byte.
                request.UsePassive = true;
                request.KeepAlive = false;
                request.UseBinary = true;
                request.Credentials = Credentials;
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Timeout = 60000;
                // An empty proxy makes the request go straight to the device.
                request.Proxy = GlobalProxySelection.GetEmptyWebProxy();

                #endregion

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (FileStream target = new FileStream(localFile, FileMode.Create))
                        {
                            try
                            {
                                // Each read may block for at most 60 seconds before it throws.
                                responseStream.ReadTimeout = 60000;

                                ReportProgress(0, "Retrieving File Contents");
                                // Create a buffer of 2K
                                int bufferSize = BUFFER_SIZE;
                                byte[] buffer = new Byte[bufferSize];
                                int bytesReadTotal = 0;
                                int bytesRead = 0;
                                m_currentFilePos = 0;
                                int newPerc = 0;
                                // Copies until Read returns 0; the last pass writes zero bytes,
                                // which does nothing.
                                do
                                {
                                    bytesRead = responseStream.Read(buffer, 0, bufferSize);
                                    target.Write(buffer, 0, bytesRead);
                                    bytesReadTotal += bytesRead;
                                    m_currentFilePos += bytesRead;

                                    if (fileLength > 0)
                                    {
                                        // Example: fileLength 10000 and 2048 bytes received give
                                        // 2048 * 100 / 10000 = 20.
                                        _percentComplete = m_currentFilePos * 100 / fileLength;
                                    }

                                    // A progress event is raised only when the whole-number
                                    // percentage changes, so each percent is reported once at
                                    // most.
                                    if (_percentComplete != newPerc)
                                    {
                                        newPerc = _percentComplete;
                                        ReportProgress(_percentComplete,
                                            String.Format("Retrieving File Contents ({0:0,0}) bytes", bytesReadTotal)
                                            );
                                    }
                                }
                                while (bytesRead != 0);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.ToString());
                                Console.WriteLine(response.StatusCode + " - " + response.StatusDescription);
                                throw;
                            }
                            
                            responseStream.Close();
                            target.Flush();
                            target.Close();

                            ReportProgress(100,
                                "Retrieved File Contents"
                                );
                            responseStream.Close();
                            response.Close();
                            Console.WriteLine("Response Close");
                        }
                    }
                }

                ret = true;
            }
            catch (Exception ex)
            {
                LastError = ex;
                ReportInformation(ExceptionDetail.GetInfo(ex), SourceLevels.Error);
                ReportProgress(-1, ExceptionDetail.GetInfo(ex));
                if (ex is WebException)
                {
                    WebException we = (WebException)ex;
                    // The server answered with status 530 (NotLoggedIn), so the credentials must
                    // change before the next attempt.
                    if (we.Response != null && ((FtpWebResponse)we.Response).StatusCode ==
                        FtpStatusCode.NotLoggedIn)
                    {
                        GetCredentials();
                    }
                    else if (we.Status == WebExceptionStatus.RequestCanceled)
                    {
                        return true;
                    }
                }
            }

            return ret;
        }


        #endregion
    }
}
