/*
 * Keeps one list-view row per JNIOR in step with its JniorInfo, and orders the list's groups.
 * Update stamps the unit as just announced, copies its fields into sub-items found by column name,
 * and builds one status text from the attention flags, the default-profile flag and the clock
 * offset. ListViewGroupSorter compares group headers as text in the chosen order, but always
 * places the "All Jniors" group after the others.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Evraria;
using JniorSupportTool.BeaconUI;
using System.Collections;

namespace JniorSupportTool.BeaconUI
{
    /// <summary>
    /// The row must already belong to a ListView whose columns carry the names used in Update,
    /// because Update finds each cell through ListView.Columns.
    /// </summary>
    class JniorListViewItem : ListViewItem
    {
        private JniorInfo _jniorInfo;

        /// <summary>
        /// Ten empty strings give the row one sub-item per column, so the index writes in Update
        /// have slots to fill.
        /// </summary>
        public JniorListViewItem(JniorInfo jniorInfo) : base(new String[] { "", "", "", "", "", "", "", "", "", "" })
        {
            _jniorInfo = jniorInfo;
        }

        public void Update()
        {
            // Each call counts as a fresh announcement, so the LastAnnounced column shows the time
            // of the latest Update.
            _jniorInfo.LastAnnounced = DateTime.Now;
            // A serial number of 0 shows as a blank cell rather than "0".
            String s = _jniorInfo.SerialNumber != 0 ? _jniorInfo.SerialNumber.ToString() : "";

            // Cells are addressed by each named column's current Index, not by a fixed position.
            SubItems[ListView.Columns["SerialNumber"].Index].Text = s;
            SubItems[ListView.Columns["Hostname"].Index].Text = _jniorInfo.HostName;
            SubItems[ListView.Columns["IPAddress"].Index].Text = _jniorInfo.IPAddress;
            SubItems[ListView.Columns["SubnetMask"].Index].Text = _jniorInfo.SubnetMask;
            SubItems[ListView.Columns["MACAddress"].Index].Text = _jniorInfo.MACAddress;
            SubItems[ListView.Columns["OSVersion"].Index].Text = _jniorInfo.OSVersion;
            SubItems[ListView.Columns["BootTime"].Index].Text = _jniorInfo.BootTime.ToString();
            SubItems[ListView.Columns["LastAnnounced"].Index].Text = _jniorInfo.LastAnnounced.ToString();

            // Messages are appended in a fixed order, each after the first preceded by ", ". For
            // example, Assertion plus DumpFileExists gives "Assertion occurred, Dump file exists",
            // and no flags leave the cell empty.
            String status = "";
            if (_jniorInfo.AttentionInfo.Assertion)
            {
                if (!String.IsNullOrEmpty(status)) status += ", ";
                status += "Assertion occurred";
            }

            if (_jniorInfo.AttentionInfo.ErrorFileExists)
            {
                if (!String.IsNullOrEmpty(status)) status += ", ";
                status += "Errors file exists";
            }

            if (_jniorInfo.AttentionInfo.MemTestFail)
            {
                if (!String.IsNullOrEmpty(status)) status += ", ";
                status += "Memory test failed during boot";
            }

            if (_jniorInfo.AttentionInfo.SramReformatted)
            {
                if (!String.IsNullOrEmpty(status)) status += ", ";
                status += "SRAM was reformatted on boot";
            }

            if (_jniorInfo.AttentionInfo.FlashNotMounted)
            {
                if (!String.IsNullOrEmpty(status)) status += ", ";
                status += "FLASH file system was not mounted";
            }

            if (_jniorInfo.AttentionInfo.DumpFileExists)
            {
                if (!String.IsNullOrEmpty(status)) status += ", ";
                status += "Dump file exists";
            }

            if (_jniorInfo.AttentionInfo.ApplicationStartError)
            {
                if (!String.IsNullOrEmpty(status)) status += ", ";
                status += "Some applications could not start";
            }

            if (_jniorInfo.AttentionInfo.OtherAttentionIssue)
            {
                if (!String.IsNullOrEmpty(status)) status += ", ";
                status += "Attention required";
            }
            if (_jniorInfo.DefaultProfileInUse)
            {
                if (!String.IsNullOrEmpty(status)) status += ", ";
                status += "Default profile in use!";
            }
            TimeSpan ts = _jniorInfo.TimeOffset;
            // Taking the absolute value catches a clock that is ahead or behind. With an allowance
            // of 30 and an offset of -42.4 s, the text reads "Clock off by -42 seconds".
            if (BeaconUI.TimeOffsetAllowance <= Math.Abs(ts.TotalSeconds))
            {
                if (!String.IsNullOrEmpty(status)) status += ", ";
                status += "Clock off by " + ts.TotalSeconds.ToString("0") + " seconds";
            }

            SubItems[ListView.Columns["Status"].Index].Text = status;
        }
    }

    class ListViewGroupSorter : IComparer
    {
        private SortOrder order;

        public ListViewGroupSorter(SortOrder theOrder)
        {
            order = theOrder;
        }

        /// <summary>
        /// "All Jniors" is checked first and sorts after any other group in both orders, because
        /// the descending negation below applies only to the header comparison.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (((ListViewGroup)x).Header.Equals("All Jniors"))
                return 1;
            else if (((ListViewGroup)y).Header.Equals("All Jniors"))
                return -1;
 
            int result = String.Compare(((ListViewGroup)x).Header, ((ListViewGroup)y).Header);

            if (order == SortOrder.Ascending)
            {
                return result;
            }
            else
            {
                return -result;
            }
        }
    }
}
