/*
 * Turns FTP transfer callbacks into a readable progress line. Each callback stores its values and
 * sets the inherited Status to the formatted text, so every FTP action, byte count or overall-step
 * change reaches Status listeners at once.
 */
using System.Net.Sockets;
using System.Windows.Forms;
using JniorSupportTool.Properties;
using JniorUpdateLibrary.FTP;

namespace JniorSupportTool {
    class FtpInProgressEvent : InProgressEvent, FtpEvent {
        private int m_step = 0;
        private int m_steps = 0;
        private string m_action;
        private string m_fileName;
        private long m_bytesComplete = 0;
        private long m_totalBytes = 0;

        public FtpInProgressEvent(string name) : base(name) {
        }

        public void FtpEventStart(string action, string fileName) {
            m_action = action;
            m_fileName = fileName;
            Status = ToString();
        }

        public void UpdateFtpEvent(long bytesComplete, long totalBytes) {
            m_bytesComplete = bytesComplete;
            m_totalBytes = totalBytes;
            Status = ToString();
        }

        public void UpdateOverallProgress(int step, int steps) {
            m_step = step;
            m_steps = steps;
            Status = ToString();
        }

        public void FtpEventDone() {

        }

        public override string ToString() {
            long percent = 0;
            // Both counts must be positive, so an unknown or zero total leaves percent at 0
            // instead of dividing by zero; for 512 of 2048 bytes the result is 25.
            if (m_bytesComplete > 0 && m_totalBytes > 0) {
                percent = (m_bytesComplete * 100) / m_totalBytes;
            }
            return string.Format("step {0} of {1}, {2} {3} {4} / {5} {6}%", m_step, m_steps, m_action, m_fileName, m_bytesComplete, m_totalBytes, percent);
        }
    }
}
