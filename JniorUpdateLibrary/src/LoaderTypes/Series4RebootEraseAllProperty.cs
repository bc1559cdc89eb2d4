using System;
using System.Text;
using System.Windows.Forms;
using System.Threading;


using System.ComponentModel;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class Series4RebootEraseAllProperty : LoadProperty
    {

        public Series4RebootEraseAllProperty()
        {
        }

        public Series4RebootEraseAllProperty(string name)
        {
            Name = name;
            CheckedOnLoad = false;
        }

        public override string GetTypeName()
        {
            return "Series 4 Reboot Erase All Property";
        }

        public override bool RequiresJniorConnection()
        {
            return false;
        }

        /// <summary>
        /// the actual workhorse of this class
        /// this method will 
        ///     1    use the telnet object of the current jnorupdate connection to issue a reboot -eraseall command
        ///     2    wait for the reboot confirmation
        ///     3    close this telnet session
        ///     4    waits 15 seconds
        ///     5    will check whether the telnet session is connected again
        ///     6    retries once after another 5 seconds
        /// </summary>
        /// <returns></returns>
        public override bool Execute(JniorUpdate jniorUpdate)
        {
            JniorUpdate = jniorUpdate;

            if (jniorUpdate.CancellationPending)
                return false;


            this.JniorUpdate.ReportInformation("Sending Reboot Erase All...");
            this.JniorUpdate.Telnet.Send("reboot -eraseall\n");
            //some quick action here that sometimes the series 4's can take a bit to respond to this request
            //slow things down so that this CL will be responsive to a slow series 4 processor
            System.Threading.Thread.Sleep(1000);
            this.JniorUpdate.Telnet.Send("y\n");
            StringBuilder sb = new StringBuilder();
            string results;
            DateTime maxDateTime = DateTime.Now.AddMinutes(5);
            do
            {
                this.JniorUpdate.Telnet.ScanToPrompt(new string[] { "\n", "Rebooting..." }, 3 * 60, sb);
                results = sb.ToString().Trim();
                if (!string.IsNullOrEmpty(results))
                    this.JniorUpdate.ReportInformation("   " + results);
            } while (DateTime.Now < maxDateTime && (!results.ToLower().Contains("rebooting")));

            if (DateTime.Now >= maxDateTime)
                throw new Exception("Reboot Erase All Failed (Timeout Expired)");
            
            this.JniorUpdate.ReportInformation("Rebooting...");
          
            if (jniorUpdate.CancellationPending)  //support to cancel the loader if the Series 4 is drastically slow to reboot
                return false;

            this.JniorUpdate.TelnetClose();

            Thread.Sleep(15 * 1000);
            int retries = 1;
            while (true)
            {
                if (jniorUpdate.CancellationPending)
                    return false;
                
                if ((this.JniorUpdate.Telnet.Connected == true) || (retries == 0))
                    break;
                else
                {
                    Thread.Sleep(5000);
                    retries--;
                }
            }
            if (this.JniorUpdate.Telnet.Connected != true)
            {
                throw new Exception("Could not connect to the telnet session after a reboot");
            }
            Application.DoEvents();
            this.JniorUpdate.ReportInformation("Reboot Complete");

            return true;
        }

        private void telnet_Info(string info)
        {
            this.JniorUpdate.ReportInformation(info);
        }

        public override string ToString()
        {
            return "Series4RebootEraseAll: " + Name;
        }

        /// <summary>
        /// Our validating method for the Series 4 Reboot Erase All Property (Not in use)
        /// </summary>
        /// <param name="e"></param>
        public override void Validating(CancelEventArgs e)
        {
        }

        public override bool Verify(JniorUpdate jniorUpdate)
        {
            //no verification of any kind at this time

            return true;
        }


    }
}
