/*
 * Uploads one local file to the unit by FTP, the twin of FtpDownload: UploadFile starts the
 * worker, which tries up to three times and asks for new credentials when the unit refuses the
 * login. Complete tells whether the last attempt stored the whole file.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using Evraria;

namespace JniorUpdateLibrary.FTP
{
    public class FtpUpload : FtpBase
    {
        /// <summary>
        /// Outcome of the latest attempt in Upload. UploadFile clears it before the worker starts,
        /// so Complete reads false from the start of a background upload until an attempt succeeds.
        /// </summary>
        private bool m_complete = false;

        public FtpUpload(string ipAddress, FtpFileInfo ftpFileInfo) :
            base(ipAddress)
        {
            m_ftpFileInfo = ftpFileInfo;
        }

        public FtpFileInfo FtpFileInfo
        {
            get { return m_ftpFileInfo; }
        }

        public bool Complete
        {
            get { return m_complete; }
        }

        /// <summary>
        /// Starts the upload in the background; IsBusy is true when this returns.
        /// </summary>
        public void UploadFile(string localFileName)
        {
            m_complete = false;
            // The path travels as the worker argument and is read back from e.Argument in
            // OnDoWork.
            RunWorkerAsync(localFileName);
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            base.OnDoWork(e);
            Upload((string)e.Argument);
        }

        /// <summary>
        /// Runs on the calling thread, so it can also be called directly for a blocking upload.
        /// </summary>
        public void Upload(string localFileName)
        {
            string uri = BuildUri();
            int attempts = 0;
            // Example: a failure and then a success stops after attempt 2 with m_complete true,
            // while three failures stop with it false. A refused login makes FtpPutFile ask for
            // new credentials, which the next attempt uses.
            do
            {
                if (CancellationPending) return;
                attempts++;
                ReportProgress(0, "Attempt " + attempts.ToString() + " Uploading " + uri);
                ReportInformation(" Attempt " + attempts.ToString() + " Uploading " + uri);
                m_complete = FtpPutFile(uri, localFileName);
                if (!m_complete)
                    ReportInformation("Upload Failed, Retry!");
            }
            while (!m_complete && attempts < 3);
        }

        private bool FtpPutFile(string uri, string localFile)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(uri));
                // This exception is not a WebException, so it is logged like any other failure and
                // no new credentials are asked for.
                if (Credentials == null) throw new Exception("Credentials have not been defined");
                request.UsePassive = true;
                request.KeepAlive = false;
                request.UseBinary = true;
                request.Credentials = Credentials;
                request.Method = WebRequestMethods.Ftp.UploadFile;
                // Gives GetRequestStream and GetResponse 60 seconds each.
                request.Timeout = 60000;
                request.Proxy = GlobalProxySelection.GetEmptyWebProxy();

                // The local file is opened before GetRequestStream, so a missing file fails
                // without contacting the server.
                using (FileStream source = File.OpenRead(localFile))
                {
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        byte[] buffer = new byte[BUFFER_SIZE];
                        long bytesSent = 0;
                        int bytesRead;
                        int percent = 0;
                        while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (CancellationPending)
                            {
                                // After the abort and the false result, the loop in Upload sees
                                // CancellationPending at its top and stops retrying.
                                request.Abort();
                                return false;
                            }
                            requestStream.Write(buffer, 0, bytesRead);
                            bytesSent += bytesRead;
                            // Example: 250,000 of 1,000,000 bytes sent gives 25, and a report goes
                            // out only when the whole percent changes. An empty file never enters
                            // the loop, so Length is never zero here.
                            int newPercent = (int)(bytesSent * 100 / source.Length);
                            if (newPercent != percent)
                            {
                                percent = newPercent;
                                ReportProgress(percent, String.Format("Sending File Contents ({0:0,0}) bytes", bytesSent));
                            }
                        }
                    }
                }
                // The response is asked for only after the request stream's using block has closed
                // it, which ends the upload.
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    ReportInformation(response.StatusDescription);
                }
                ReportProgress(100, "Sent File Contents");
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex;
                ReportInformation(ExceptionDetail.GetInfo(ex), SourceLevels.Error);
                // The -1 percent carries the error text to progress listeners as a failed attempt.
                ReportProgress(-1, ExceptionDetail.GetInfo(ex));
                WebException we = ex as WebException;
                // The server answered with status 530 (NotLoggedIn), so the credentials must
                // change before the next attempt.
                if (we != null && we.Response != null && ((FtpWebResponse)we.Response).StatusCode == FtpStatusCode.NotLoggedIn)
                    GetCredentials();
                // Returning false makes Upload try again while attempts remain.
                return false;
            }
        }
    }
}
