using System.Windows.Forms;

namespace JniorSupportTool.BeaconUI
{
    /// <summary>
    /// The Beacon tab: the devices that answer the beacon query, one row each.
    /// </summary>
    public class BeaconUI : UserControlWithMainMenu
    {
        /// <summary>
        /// Seconds a device's clock may be off before the Message column says so.
        /// </summary>
        public static int TimeOffsetAllowance = 60;

        private SampleListView lvwJniors;
        private ContextMenuStrip contextMenuStrip;

        public BeaconUI()
        {
            lvwJniors = new SampleListView();
            lvwJniors.Dock = DockStyle.Fill;
            AddColumn("SerialNumber", "Serial Number", 90);
            AddColumn("Hostname", "Hostname", 110);
            AddColumn("IPAddress", "IP Address", 100);
            AddColumn("SubnetMask", "Subnet Mask", 100);
            AddColumn("MACAddress", "MAC Address", 110);
            AddColumn("OSVersion", "OS Version", 80);
            AddColumn("BootTime", "Boot Time", 130);
            AddColumn("LastAnnounced", "Last Announced", 130);
            AddColumn("Status", "Message", 250);

            contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.Items.Add("Chart Memory");
            lvwJniors.ContextMenuStrip = contextMenuStrip;
            Controls.Add(lvwJniors);
        }

        private void AddColumn(string name, string text, int width)
        {
            lvwJniors.Columns.Add(name, text, width);
        }

        public bool ShowGroups
        {
            get { return lvwJniors.ShowGroups; }
            set { lvwJniors.ShowGroups = value; }
        }

        public ListView.SelectedListViewItemCollection SelectedItems
        {
            get { return lvwJniors.SelectedItems; }
        }

        public override ContextMenuStrip GetMenuStrip()
        {
            return contextMenuStrip;
        }

        public void Close()
        {
        }
    }
}
