/*
 * What a window showing the progress of FTP transfers is told: a transfer starts, its bytes move
 * on, the step count of the whole job moves on, and the transfers are done.
 */
namespace JniorUpdateLibrary.FTP
{
    public interface FtpEvent
    {
        void FtpEventStart(string action, string fileName);
        void UpdateFtpEvent(long bytesComplete, long totalBytes);
        void UpdateOverallProgress(int step, int steps);
        void FtpEventDone();
    }
}
