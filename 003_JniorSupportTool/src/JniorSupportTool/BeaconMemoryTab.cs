using System;
using System.Net;
using System.Windows.Forms;

namespace JniorSupportTool
{
    /// <summary>
    /// A "Memory - ip" tab: the memory that one device reports over the beacon.
    /// </summary>
    public class BeaconMemoryTab : UserControlWithMainMenu
    {
        private readonly IPAddress _ipAddress;
        private readonly int _serialNumber;

        public BeaconMemoryTab(IPAddress ipAddress, int serialNumber)
        {
            _ipAddress = ipAddress;
            _serialNumber = serialNumber;
        }

        public void Beacon_JniorMemory(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Stops listening to the beacon and removes the tab.
        /// </summary>
        public void RemoveTab()
        {
            BeaconService.Beacon.JniorMemory -= Beacon_JniorMemory;
            TabPage tabPage = Parent as TabPage;
            if (tabPage != null && tabPage.Parent != null)
                tabPage.Parent.Controls.Remove(tabPage);
        }
    }
}
