/*
 * Tracks a named task's status text and reports it through two events: each Status assignment
 * raises the update event, and Finished raises the finished event after a delay.
 */
using System.Threading;

namespace JniorSupportTool {
    public class InProgressEvent {
        private string m_name;
        private string m_status = "started";

        public delegate void EventFinishedHandler(InProgressEvent evt);
        public event EventFinishedHandler OnEventFinished;

        public delegate void EventUpdateHandler(InProgressEvent evt);
        public event EventUpdateHandler OnEventUpdate;

        public InProgressEvent(string name) {
            m_name = name;
        }

        public string Name {
            get {
                return m_name;
            }
        }

        public string Status {
            get {
                return m_status;
            }
            set {
                m_status = value;
                OnEventUpdate(this);
            }
        }

        public void Finished() {
            // Runs on a new thread so the caller is not blocked; the finished event is raised from
            // that thread, not the caller's.
            new Thread(() => {
                // hold status for 2.5 seconds and then remove
                Thread.Sleep(2500);
                OnEventFinished(this);
            }).Start();
        }
    }
}
