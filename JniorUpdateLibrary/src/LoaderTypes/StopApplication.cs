/*
 * Stops an application on the device through its telnet shell. Execute lists processes with ps and
 * finds the line naming ApplicationName. It takes the process id from that line and sends a forced
 * kill. It then polls ps once a second until the name is gone or 30 seconds pass. The result is
 * true only when the name disappears in time; a timeout or any exception gives false.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.ComponentModel;
using Evraria;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class StopApplication : LoadProperty
    {
        private string applicationName;
        string _quitLocation;
        string _doneLocation;
        bool applicationDone = false;

        public StopApplication()
        {
        }

        public StopApplication(string name)
        {
            this.Name = name;
        }

        public override string GetTypeName()
        {
            return "Stop Application";
        }

        [Category("Application")]
        [Description("")]
        public string ApplicationName
        {
            get
            {
                return applicationName;
            }
            set
            {
                applicationName = value;
            }
        }

        [Category("Registry Locations")]
        [Description("Location where the Quit Application Registry Key is located")]
        public string QuitLocation
        {
            get { return _quitLocation; }
            set { _quitLocation = value; }
        }

        [Category("Registry Locations")]
        [Description("Location where the Application Done Registry Key is located")]
        public string DoneLocation
        {
            get { return _doneLocation; }
            set { _doneLocation = value; }
        }

        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;
            try
            {
                // Stop the Application
                this.JniorUpdate.ReportInformation("Stopping Application");
                this.JniorUpdate.Telnet.Send("ps\r\n");
                StringBuilder output = new StringBuilder();
                // A failed scan is reported, but the step goes on with whatever text was captured.
                if (!this.JniorUpdate.Telnet.ScanToPrompt(">", output))
                {
                    this.JniorUpdate.ReportError("Could not get list of processes");
                }
                string processes = output.ToString();
                int index = processes.IndexOf(applicationName);
                if (index >= 0)
                {
                    // The id is the text from the start of the matching line up to the last colon
                    // before the name, so a line such as " 7: name" yields "7" after Trim. If the
                    // name is not listed, no kill is sent, but the wait below still runs and ends
                    // after its first check.
                    int pidEnd = processes.LastIndexOf(":", index);
                    int pidStart = processes.LastIndexOf("\n", pidEnd) + 1;
                    this.JniorUpdate.Telnet.SendCommand("kill -f " + processes.Substring(pidStart, pidEnd - pidStart).Trim());
                }
                // Reset so that a reused instance waits again instead of relying on the result of
                // a previous run.
                applicationDone = false;
                DateTime start = DateTime.Now;
                while (!applicationDone)
                {
                    double seconds = DateTime.Now.Subtract(start).TotalSeconds;
                    if (seconds > 30)
                    {
                        this.JniorUpdate.ReportInformation("Stop Application Timed Out");
                        return false;
                    }
                    // The countdown shows the whole seconds left; for example, after 12.4 seconds
                    // it shows 17.
                    this.JniorUpdate.ReportInformation("Stopping Application in " + (int)(30 - seconds));
                    System.Threading.Thread.Sleep(1000);
                    applicationDone = this.JniorUpdate.Telnet.SendCommand("ps").IndexOf(applicationName) < 0;
                }
                this.JniorUpdate.ReportInformation("Stop Applicaiton Complete");
            }
            catch (Exception e)
            {
                // A null ApplicationName also ends up here, because string.IndexOf throws on a
                // null argument.
                this.JniorUpdate.ReportInformation(ExceptionDetail.GetInfo(e));
                return false;
            }

            return true;
        }

        public override string ToString()
        {
            return "Stop Application: Application Name=" + applicationName;
        }

        public override void Validating(CancelEventArgs e)
        {
        }

        public override bool Verify(JniorUpdate jniorUpdate)
        {
            return true;
        }
    }
}
