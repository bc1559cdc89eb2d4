/*
 * Receives FTP progress callbacks on behalf of a LoaderUI. Every handler has an empty body, so
 * start, byte, step and completion notifications are accepted and ignored.
 */
using JniorUpdateLibrary.FTP;


namespace JniorSupportTool
{
    public class _FtpProg : FtpEvent
    {
        private LoaderUI m_main;
        public _FtpProg(LoaderUI main)
        {
            m_main=main;
        }

        public void FtpEventDone()
        {
        }

        public void FtpEventStart(string action, string fileName)
        {
        }

        public void UpdateFtpEvent(long bytesComplete, long totalBytes)
        {
        }

        public void UpdateOverallProgress(int step, int steps)
        {
        }
    }
}
