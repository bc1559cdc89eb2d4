/*
 * Transfers one file with the unit by FTP and waits for it. Built on FtpDownload and FtpUpload, it
 * passes their progress on as TransferInfo.PercentDone and raises Error when a transfer fails. A
 * remote path that starts with "/" is taken from the root, any other from the login folder.
 */
using System;
using System.ComponentModel;
using System.Net;
using JniorUpdateLibrary.FTP;

namespace Evraria.Ftp
{
    public class TransferInfo
    {
        public int PercentDone;
    }

    public class Ftp
    {
        private string _host;
        private NetworkCredential _credentials;
        /// <summary>
        /// Passed on to downloads only; uploads don't set it.
        /// </summary>
        private bool _keepAlive = false;
        /// <summary>
        /// One TransferInfo serves every transfer on this instance and holds the last non-negative
        /// percentage reported.
        /// </summary>
        private TransferInfo _transferInfo = new TransferInfo();

        public event EventHandler ProgressChanged;
        public event ExceptionHandler Error;

        public Ftp(string host, NetworkCredential credentials)
        {
            _host = host;
            _credentials = credentials;
        }

        public bool KeepAlive
        {
            set { _keepAlive = value; }
        }

        public TransferInfo TransferInfo
        {
            get { return _transferInfo; }
        }

        public bool DownloadFile(string remoteFile, string localFile)
        {
            FtpDownload download = new FtpDownload(_host, GetFileInfo(remoteFile));
            download.KeepAlive = _keepAlive;
            download.Credentials = _credentials;
            download.ProgressChanged += new ProgressChangedEventHandler(transfer_ProgressChanged);
            download.Download();
            // A download that didn't complete reports through Error and returns false before
            // anything is saved.
            if (!download.Complete)
                return Failed(download.LastError);
            try
            {
                // Errors writing the local file are reported the same way as failed transfers.
                download.SaveAs(localFile);
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
            return true;
        }

        public bool UploadFile(string remoteFile, string localFile)
        {
            FtpUpload upload = new FtpUpload(_host, GetFileInfo(remoteFile));
            upload.Credentials = _credentials;
            upload.ProgressChanged += new ProgressChangedEventHandler(transfer_ProgressChanged);
            upload.Upload(localFile);
            // The || runs Failed only when the upload is incomplete, and Failed always returns
            // false.
            return upload.Complete || Failed(upload.LastError);
        }

        private static FtpFileInfo GetFileInfo(string remoteFile)
        {
            // Example: "/flash/app.jar" gives Name "app.jar" and parent "/flash", which then
            // becomes "/%2fflash". For "app.jar" the index is -1, so the whole string is the name
            // and the parent is empty.
            int index = remoteFile.LastIndexOf('/');
            FtpFileInfo fileInfo = new FtpFileInfo();
            fileInfo.Name = remoteFile.Substring(index + 1);
            fileInfo.ParentDirectory = index > 0 ? remoteFile.Substring(0, index) : "";
            // %2f is an encoded "/"; in an FTP URL it makes the path start at the root rather than
            // the login folder.
            if (remoteFile.StartsWith("/"))
                fileInfo.ParentDirectory = "/%2f" + fileInfo.ParentDirectory.TrimStart('/');
            return fileInfo;
        }

        private bool Failed(Exception ex)
        {
            // With no Error handler, a failure shows only in the false return; a null error
            // becomes a generic exception.
            if (Error != null)
                Error(this, new ExceptionEventArgs(ex ?? new Exception("FTP transfer failed")));
            return false;
        }

        private void transfer_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Negative percentages are dropped without raising ProgressChanged.
            if (e.ProgressPercentage < 0) return;
            _transferInfo.PercentDone = e.ProgressPercentage;
            if (ProgressChanged != null)
                ProgressChanged(this, EventArgs.Empty);
        }
    }
}
