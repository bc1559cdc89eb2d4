/*
 * Runs one piece of work on a dedicated thread. RunWorkerAsync starts the thread, which calls the
 * overridable OnDoWork and then raises RunWorkerCompleted with either success or the caught
 * exception. Cancellation is cooperative: CancelAsync only sets CancellationPending, which the
 * work must poll. ReportProgress raises ProgressChanged when progress reporting is enabled, and
 * both events are started asynchronously rather than on the calling thread.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Evraria
{

#pragma warning disable CS1591

    public abstract class MyBackgroundWorker
    {
        private Thread _thread = null;

        public bool CancellationPending { get; private set; } = false;

        public event DoWorkEventHandler DoWork;

        public event ProgressChangedEventHandler ProgressChanged;

        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        public bool IsBusy { get; private set; } = false;

        public bool WorkerReportsProgress { get; set; }

        public bool WorkerSupportsCancellation { get; set; }

        public void RunWorkerAsync(object argument = null)
        {
            // Only the first call starts work; _thread is never set back to null, so later calls
            // return without doing anything.
            if (_thread == null)
            {
                IsBusy = true;

                _thread = new Thread(() =>
                {
                    try
                    {
                        OnDoWork(new DoWorkEventArgs(argument));
                        IsBusy = false;

                        // The result is true after OnDoWork returns and false when it threw, with
                        // the exception passed as the error; the cancelled flag is true if
                        // CancelAsync was called at any point before this.
                        var args = new RunWorkerCompletedEventArgs(true,
                                                                   null,
                                                                   CancellationPending);

                        // BeginInvoke queues the handlers to a thread-pool thread, so the worker
                        // thread ends without waiting for them.
                        foreach (RunWorkerCompletedEventHandler handler in RunWorkerCompleted?.GetInvocationList() ?? new Delegate[0])
                            handler.BeginInvoke(this, args, null, null);
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        var args = new RunWorkerCompletedEventArgs(false,
                                                                   ex,
                                                                   CancellationPending);

                        foreach (RunWorkerCompletedEventHandler handler in RunWorkerCompleted?.GetInvocationList() ?? new Delegate[0])
                            handler.BeginInvoke(this, args, null, null);
                    }
                });

                _thread.Start();
            }
        }

        public void CancelAsync()
        {
            CancellationPending = true;
        }

        protected virtual void OnDoWork(DoWorkEventArgs e)
        {
        }

        public void ReportProgress(int percentProgress, object userState = null)
        {
            // With progress reporting off, calls are dropped without raising anything.
            if (!WorkerReportsProgress)
                return;

            var progressChanged = new ProgressChangedEventArgs(percentProgress,
                                                               userState);

            foreach (ProgressChangedEventHandler handler in ProgressChanged?.GetInvocationList() ?? new Delegate[0])
                handler.BeginInvoke(this, progressChanged, null, null);
        }
    }

#pragma warning restore CS1591

}
