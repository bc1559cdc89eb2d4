/*
 * Reboots the unit when MustReboot is set or an earlier step said the unit needs it, then waits
 * until the unit takes telnet logins again with its boot complete.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class RebootProperty : LoadProperty
    {
        private bool _mustReboot = false;

        public RebootProperty()
        {
        }

        public RebootProperty(string name)
        {
            Name = name;
        }

        [Category("Options"),
        Description("Reboot even when no earlier step needs a reboot")]
        public bool MustReboot
        {
            get { return _mustReboot; }
            set { _mustReboot = value; }
        }

        public override string GetTypeName()
        {
            return "Reboot";
        }

        public override bool Execute(JniorUpdate jniorUpdate)
        {
            JniorUpdate = jniorUpdate;
            if (ShouldCancel()) return false;

            if (!MustReboot && !JniorUpdate._rebootNeeded)
            {
                JniorUpdate.ReportInformation("Reboot Not Needed");
                return true;
            }

            JniorUpdate.ReportInformation("Rebooting...");
            JniorUpdate.Telnet.Send("reboot -f\r\n");
            JniorUpdate.Telnet.ScanToPrompt("Rebooting", 30);
            // The socket still reads as connected after the unit drops it, so it is closed here
            // for the Telnet property to connect again.
            JniorUpdate.TelnetClose();
            JniorUpdate._rebootNeeded = false;

            // Gives the unit time to go down before the Telnet property connects again and waits
            // for its boot to complete.
            Thread.Sleep(15 * 1000);
            if (ShouldCancel()) return false;
            if (!JniorUpdate.Telnet.Connected)
                throw new Exception("Could not connect to the telnet session after a reboot");

            JniorUpdate.ReportInformation("Reboot Complete");
            return true;
        }

        public override string ToString()
        {
            return "Reboot: " + Name;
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
