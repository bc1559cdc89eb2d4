/*
 * Stops and relaunches named Java applications on a remote device over telnet port 23, running on
 * a `BackgroundWorker` thread. `Restart` stores the target and credentials in fields, then starts
 * `OnDoWork`. For each application name found in the "ps" listing, `OnDoWork` reads the process id
 * and command line, force-kills the process and checks that it is gone. It then reruns the command
 * with java in the background, waits, and checks the new listing over a second session. Progress
 * goes out through `Status`, and `e.Result` is set only when a relaunched application isn't
 * listed.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using System.Windows.Forms;
using JniorUpdateLibrary;

namespace JniorSupportTool.CinemaTabs
{
    class RestartApp : BackgroundWorker
    {
        public delegate void StatusHandler(string text);
        public event StatusHandler Status;

        public delegate DialogResult PromptHandler(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        public event PromptHandler Prompt;

        private string[] _applicationNames = null;
        private string _ipAddress = null;
        private NetworkCredential _credentials = null;

        /// <summary>
        /// Arguments are kept in fields because OnDoWork reads them on the worker thread; calling
        /// Restart while the worker is still busy makes RunWorkerAsync throw
        /// InvalidOperationException.
        /// </summary>
        public void Restart(string[] applicationNames, string ipAddress, NetworkCredential credentials)
        {
            _applicationNames = applicationNames;
            _ipAddress = ipAddress;
            _credentials = credentials;

            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            RunWorkerAsync();
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // The base call raises DoWork for any outside subscribers before the restart sequence
            // runs.
            base.OnDoWork(e);

            // Status handlers run on the worker thread, so a handler that touches controls must
            // marshal to the UI thread.
            if (Status != null)
                Status("Opening Telnet Session");

            TelnetClient telnetClient = new TelnetClient(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            telnetClient.Connect(_ipAddress, 23, _credentials);

            if (Status != null)
                Status("Checking to see if an application that depends on the new file is currently running");

            string psResults = telnetClient.SendCommand("ps");

            int index = -1;
            
            foreach (string applicationName in _applicationNames)
            {
                // Case-sensitive substring search, so a name that appears inside another process's
                // line also matches.
                index = psResults.IndexOf(applicationName);                
                if (index >= 0)
                {
                    // find the pid
                    int pidEndingIndex = psResults.LastIndexOf(":", index);
                    // The pid is the text between the line start and the last ':' before the name,
                    // e.g. "\r\n7: MyApp.jar -x (" with name "MyApp" gives "7", and the command
                    // line below becomes "MyApp.jar -x"; text that isn't a number leaves pid at 0.
                    int pidStartingIndex = psResults.LastIndexOf("\r\n", pidEndingIndex) + 2;
                    string pidString = psResults.Substring(pidStartingIndex, pidEndingIndex - pidStartingIndex);
                    int pid = 0;
                    int.TryParse(pidString, out pid);

                    // find the command line
                    int cmdLineEndingIndex = psResults.IndexOf(" (", pidEndingIndex);
                    string cmdLine = psResults.Substring(pidEndingIndex + 2, cmdLineEndingIndex - pidEndingIndex - 2).Trim();

                    // kill the app
                    if (Status != null)
                        Status("Stopping " + applicationName + ", Process ID: " + pid.ToString());

                    // The kill is followed by a one-second pause, so the process list is read
                    // again only after the process has had time to exit.
                    telnetClient.SendCommand("kill -f " + pid.ToString());

                    Thread.Sleep(1000);

                    // check for the app still being running
                    psResults = telnetClient.SendCommand("ps");

                    if (Status != null)
                        Status("Making Sure " + applicationName + " is no longer Running");


                    // If the app is still listed, the exception ends the work and BackgroundWorker
                    // reports it in RunWorkerCompleted's Error; names later in the array are not
                    // processed.
                    index = psResults.IndexOf(applicationName);
                    if (index >= 0)
                    {
                        throw new Exception(applicationName + " still running");
                    }

                    // Raises the receive timeout to 30 seconds (milliseconds here) for the java
                    // launch command sent next.
                    telnetClient.ReceiveTimeout = 30000;

                    // restart the app
                    if (Status != null)
                        Status("Restart " + applicationName);

                    // will restart the app
                    telnetClient.SendCommand("java " + cmdLine + " &");

                    // wait for it to start
                    Thread.Sleep(10000);

                    // check to see if the app is running
                    TelnetClient telnetClient2 = new TelnetClient(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // Verification uses a separate session, while the first one stays open for the
                    // remaining application names.
                    telnetClient2.Connect(_ipAddress, 23, _credentials);

                    if (Status != null)
                        Status("Making Sure " + applicationName + " is Running");

                    psResults = telnetClient2.SendCommand("ps");
                    index = psResults.IndexOf(applicationName);
                    Console.WriteLine("Process running Index: " + index);
                    // report it is not running
                    if (index < 0)
                    {
                        // Each failed start overwrites e.Result, so only the last failure message
                        // remains.
                        e.Result = applicationName + " did not start";
                    }
                    else
                    {
                        // Same pid extraction as above, applied to the listing after the relaunch.
                        pidEndingIndex = psResults.LastIndexOf(":", index);
                        pidStartingIndex = psResults.LastIndexOf("\r\n", pidEndingIndex) + 2;
                        Console.WriteLine("Process Indexes: " + pidStartingIndex + " - " + pidEndingIndex);

                        pidString = psResults.Substring(pidStartingIndex, pidEndingIndex - pidStartingIndex);
                        pid = 0;
                        int.TryParse(pidString, out pid);

                        if (Status != null)
                            Status(applicationName + " running, Process ID: " + pid);
                    }

                    telnetClient2.Close();
                }
            }
            // Closed once, after all application names have been handled.
            telnetClient.Close();
        }
    }
}
