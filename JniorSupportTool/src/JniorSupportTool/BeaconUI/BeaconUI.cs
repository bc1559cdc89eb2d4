/*
 * The Beacon tab: one JniorListViewItem per unit that answers the beacon, its Tag the unit's JniorInfo,
 * flashed each time the unit announces itself. Rows sort by the clicked column. A saved listing (*.dat
 * under Constants.SAVED_LISTINGS: one row's cells per line, tab-separated) opens as a group of its own,
 * named after the file, whose rows have no Tag until their unit answers; the other units are in the
 * group "All Jniors".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Evraria;
using Evraria.Beacon.Messages;
using JniorSupportTool.BeaconService;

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

        /// <summary>
        /// One row per unit. Rows whose Tag is a JniorInfo stand for units that have answered. Rows
        /// with no Tag came from an opened listing, and ShowJnior replaces them when their unit
        /// answers.
        /// </summary>
        private SampleListView lvwJniors;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem autoQueryToolStripMenuItem;
        private ToolStripMenuItem showGroupsToolStripMenuItem;
        /// <summary>
        /// The group for units that match no listing row. OpenListing inserts listing groups by
        /// comparison, so this group is not guaranteed to stay first.
        /// </summary>
        private readonly ListViewGroup _allJniors = new ListViewGroup("All Jniors", "All Jniors");
        /// <summary>
        /// This is the System.Windows.Forms timer, so each tick runs on the UI thread. It runs only
        /// between an OK in the Auto Query dialog and the next click on that menu item or Close.
        /// </summary>
        private readonly Timer _autoQueryTimer = new Timer();
        /// <summary>
        /// Set when the Auto Query dialog starts the timer. True sends Query New on each tick;
        /// false sends Query All.
        /// </summary>
        private bool _autoQueryNew;
        /// <summary>
        /// The direction last applied. Together with lvwJniors.selectedColumn it decides the
        /// direction of the next column click.
        /// </summary>
        private SortOrder _sortOrder = SortOrder.None;

        public BeaconUI()
        {
            lvwJniors = new SampleListView();
            lvwJniors.Dock = DockStyle.Fill;
            lvwJniors.HideSelection = false;
            // FindRow, OpenListing and the column-click handler look columns up by these names.
            // The order of these calls is the cell order that listings are written and read in, so
            // a listing saved with a different column order loads into the wrong columns.
            AddColumn("SerialNumber", "Serial Number", 90);
            AddColumn("Hostname", "Hostname", 110);
            AddColumn("IPAddress", "IP Address", 100);
            AddColumn("SubnetMask", "Subnet Mask", 100);
            AddColumn("MACAddress", "MAC Address", 110);
            AddColumn("OSVersion", "OS Version", 80);
            AddColumn("BootTime", "Boot Time", 130);
            AddColumn("LastAnnounced", "Last Announced", 130);
            AddColumn("Status", "Message", 250);
            lvwJniors.Groups.Add(_allJniors);
            lvwJniors.ColumnClick += lvwJniors_ColumnClick;

            contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.Items.Add("Query All", null, (sender, e) => Beacon.SendQueryAllEx());
            contextMenuStrip.Items.Add("Query New", null, (sender, e) => Beacon.SendQueryNew());
            autoQueryToolStripMenuItem = new ToolStripMenuItem("Auto Query...", null, autoQueryToolStripMenuItem_Click);
            contextMenuStrip.Items.Add(autoQueryToolStripMenuItem);
            contextMenuStrip.Items.Add(new ToolStripSeparator());
            ToolStripMenuItem toolsToolStripMenuItem = new ToolStripMenuItem("Tools");
            toolsToolStripMenuItem.DropDownItems.Add("Open Web Page", null, openWebPageToolStripMenuItem_Click);
            contextMenuStrip.Items.Add(toolsToolStripMenuItem);
            ToolStripMenuItem manageToolStripMenuItem = new ToolStripMenuItem("Manage");
            manageToolStripMenuItem.DropDownItems.Add("Reset Attention Flag", null, resetAttentionFlagToolStripMenuItem_Click);
            contextMenuStrip.Items.Add(manageToolStripMenuItem);
            contextMenuStrip.Items.Add("Chart Memory");
            contextMenuStrip.Items.Add(new ToolStripSeparator());
            showGroupsToolStripMenuItem = new ToolStripMenuItem("Show Groups");
            showGroupsToolStripMenuItem.CheckOnClick = true;
            // Only toggles group display; it does not change which group any row belongs to.
            showGroupsToolStripMenuItem.CheckedChanged += (sender, e) => lvwJniors.ShowGroups = showGroupsToolStripMenuItem.Checked;
            contextMenuStrip.Items.Add(showGroupsToolStripMenuItem);
            contextMenuStrip.Items.Add("Open Listing...", null, openListingToolStripMenuItem_Click);
            contextMenuStrip.Items.Add("Save Listing...", null, saveListingToolStripMenuItem_Click);
            lvwJniors.ContextMenuStrip = contextMenuStrip;
            Controls.Add(lvwJniors);

            _autoQueryTimer.Tick += autoQueryTimer_Tick;
            // Announcements arrive here from Beacon; Close removes this handler again.
            Beacon.JniorAnnounced += Beacon_JniorAnnounced;
        }

        private void AddColumn(string name, string text, int width)
        {
            lvwJniors.Columns.Add(name, text, width);
        }

        public bool ShowGroups
        {
            get { return lvwJniors.ShowGroups; }
            // The list view is set first, then the menu check. Setting Checked raises
            // CheckedChanged, which writes the same value back to the list view.
            set { showGroupsToolStripMenuItem.Checked = lvwJniors.ShowGroups = value; }
        }

        public ListView.SelectedListViewItemCollection SelectedItems
        {
            get { return lvwJniors.SelectedItems; }
        }

        public override ContextMenuStrip GetMenuStrip()
        {
            return contextMenuStrip;
        }

        /// <summary>
        /// The timer is stopped first so no further query goes out. The handler is then detached so
        /// no more announcements are queued onto this control, and finally the beacon itself is
        /// stopped.
        /// </summary>
        public void Close()
        {
            _autoQueryTimer.Stop();
            Beacon.JniorAnnounced -= Beacon_JniorAnnounced;
            Beacon.Stop();
        }

        /// <summary>
        /// Runs on whatever thread Beacon raises the event on. BeginInvoke queues ShowJnior on the
        /// UI thread without making that thread wait. Announcements that arrive before the handle
        /// exists are dropped.
        /// </summary>
        private void Beacon_JniorAnnounced(object sender, BeaconEventArgs e)
        {
            try
            {
                if (IsHandleCreated)
                    BeginInvoke(new MethodInvoker(() => ShowJnior(e.JniorInfo)));
            }
            catch (InvalidOperationException)
            {
                // The tab is closing.
            }
        }

        /// <summary>
        /// Adds or updates the unit's row; a row of a listing becomes the unit's row in the same group.
        /// </summary>
        private void ShowJnior(JniorInfo jniorInfo)
        {
            // FindRow returns either the unit's own JniorListViewItem or a tagless listing row
            // with the same serial number. For example, a row with serial 12345 in listing group
            // "Site A" is removed, and a new item for unit 12345 is added to "Site A". With no
            // match, the new item goes to All Jniors.
            ListViewItem row = FindRow(jniorInfo);
            JniorListViewItem item = row as JniorListViewItem;
            if (item == null)
            {
                item = new JniorListViewItem(jniorInfo);
                item.Tag = jniorInfo;
                item.Group = row != null ? row.Group : _allJniors;
                if (row != null)
                    lvwJniors.Items.Remove(row);
                lvwJniors.Items.Add(item);
            }
            // Update runs on new and existing rows alike, so every announcement refreshes the row.
            item.Update();
            // Only after a column has been clicked is a sorter set. Before that, new rows stay at
            // the end.
            if (lvwJniors.ListViewItemSorter != null)
                lvwJniors.Sort();
            lvwJniors.Flash(item, Color.LightSkyBlue);
        }

        private ListViewItem FindRow(JniorInfo jniorInfo)
        {
            // The serial column is looked up by name, so column order does not matter here.
            int serialColumn = lvwJniors.Columns["SerialNumber"].Index;
            foreach (ListViewItem row in lvwJniors.Items)
            {
                // Tag is compared by reference with object ==, so a live row matches only the same
                // JniorInfo instance. Tagless listing rows match by serial text instead. The first
                // match in list order wins.
                if (row.Tag == jniorInfo || (row.Tag == null && row.SubItems[serialColumn].Text == jniorInfo.SerialNumber.ToString()))
                    return row;
            }
            return null;
        }

        private void lvwJniors_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking the same column while ascending gives descending; every other click gives
            // ascending. For example, three clicks on one column give Ascending, Descending,
            // Ascending, and moving to another column starts again at Ascending.
            _sortOrder = (e.Column == lvwJniors.selectedColumn && _sortOrder == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
            lvwJniors.selectedColumn = e.Column;
            string name = lvwJniors.Columns[e.Column].Name;
            // The comparer is chosen by column name: dotted-decimal for the two address columns,
            // date for the two time columns, alphanumeric for the rest.
            if (name == "IPAddress" || name == "SubnetMask")
                lvwJniors.ListViewItemSorter = new DottedDecimalListViewComparer(e.Column, _sortOrder);
            else if (name == "BootTime" || name == "LastAnnounced")
                lvwJniors.ListViewItemSorter = new DateListViewComparer(e.Column, _sortOrder);
            else
                lvwJniors.ListViewItemSorter = new AlphaNumericListViewComparer(e.Column, _sortOrder);
            lvwJniors.Sort();
            lvwJniors.Invalidate();
        }

        private void autoQueryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item acts as a toggle: while the timer runs, a click stops it without
            // showing the dialog.
            if (_autoQueryTimer.Enabled)
            {
                _autoQueryTimer.Stop();
                autoQueryToolStripMenuItem.Checked = false;
                return;
            }
            AutoQueryInterval autoQueryInterval = new AutoQueryInterval();
            // Cancelling the dialog leaves the timer stopped and the item unchecked.
            if (DialogResult.OK != autoQueryInterval.ShowDialog(this))
                return;
            // Only the exact combo text "Query New" selects Query New; any other text means Query
            // All.
            _autoQueryNew = autoQueryInterval.ComboBox1.Text == "Query New";
            // The Forms Timer interval is in milliseconds and must be at least 1, or setting it
            // throws ArgumentOutOfRangeException.
            _autoQueryTimer.Interval = autoQueryInterval.interval;
            _autoQueryTimer.Start();
            autoQueryToolStripMenuItem.Checked = true;
        }

        private void autoQueryTimer_Tick(object sender, EventArgs e)
        {
            if (_autoQueryNew)
                Beacon.SendQueryNew();
            else
                Beacon.SendQueryAllEx();
        }

        private void openWebPageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Rows without a JniorInfo Tag, such as listing rows whose unit has not answered, are
            // skipped. A failure for one unit is reported and the loop goes on to the next
            // selected row.
            foreach (ListViewItem row in lvwJniors.SelectedItems)
            {
                JniorInfo jniorInfo = row.Tag as JniorInfo;
                if (jniorInfo == null)
                    continue;
                try
                {
                    System.Diagnostics.Process.Start("http://" + jniorInfo.IPAddress + "/");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "The web page of " + jniorInfo + " could not be opened.\r\n\r\n" + ex.Message, "Open Web Page");
                }
            }
        }

        private void resetAttentionFlagToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Sends the message straight to each selected unit's address. Tagless listing rows are
            // skipped. IPAddress.Parse needs dotted text in the IPAddress field.
            foreach (ListViewItem row in lvwJniors.SelectedItems)
            {
                JniorInfo jniorInfo = row.Tag as JniorInfo;
                if (jniorInfo != null)
                    Beacon.Send(new ResetAttention(jniorInfo), IPAddress.Parse(jniorInfo.IPAddress));
            }
        }

        private void saveListingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Constants.SAVED_LISTINGS;
            saveFileDialog.Filter = "Listings (*.dat)|*.dat";
            if (DialogResult.OK == saveFileDialog.ShowDialog(this))
                SaveListing(saveFileDialog.FileName);
        }

        private void SaveListing(string fileName)
        {
            // Writes every row of every group, one line per row, with the cells of all columns
            // joined by tabs and no header. Group membership is not written, so reopening puts all
            // rows into one group named after the file.
            List<string> lines = new List<string>();
            foreach (ListViewItem row in lvwJniors.Items)
            {
                string[] cells = new string[lvwJniors.Columns.Count];
                for (int i = 0; i < cells.Length; i++)
                    cells[i] = row.SubItems[i].Text;
                lines.Add(string.Join("\t", cells));
            }
            File.WriteAllLines(fileName, lines);
        }

        private void openListingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Constants.SAVED_LISTINGS;
            openFileDialog.Filter = "Listings (*.dat)|*.dat";
            if (DialogResult.OK == openFileDialog.ShowDialog(this))
                OpenListing(openFileDialog.FileName);
        }

        private void OpenListing(string fileName)
        {
            // The group is named after the file without its extension. An existing group with that
            // header is reused; if several match, the last wins.
            string header = Path.GetFileNameWithoutExtension(fileName);
            ListViewGroup group = null;
            foreach (ListViewGroup g in lvwJniors.Groups)
            {
                if (g.Header == header)
                    group = g;
            }
            if (group == null)
            {
                group = new ListViewGroup(header, header);
                ListViewGroupSorter sorter = new ListViewGroupSorter(SortOrder.Ascending);
                int index = 0;
                // Walks forward while the new group compares greater, so it lands before the first
                // group that is not smaller. Groups that were in ascending order stay that way.
                while (index < lvwJniors.Groups.Count && sorter.Compare(group, lvwJniors.Groups[index]) > 0)
                    index++;
                lvwJniors.Groups.Insert(index, group);
            }

            int serialColumn = lvwJniors.Columns["SerialNumber"].Index;
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] cells = line.Split('\t');
                // Lines whose cell count differs from the column count are ignored, which includes
                // blank lines. For example, with nine columns a line needs exactly eight tabs.
                if (cells.Length != lvwJniors.Columns.Count)
                    continue;
                ListViewItem row = null;
                // Any row with the same serial, in any group and live or not, is moved into this
                // group as it stands; its cells are not replaced from the file. If several rows
                // match, the last wins.
                foreach (ListViewItem item in lvwJniors.Items)
                {
                    if (item.SubItems[serialColumn].Text == cells[serialColumn])
                        row = item;
                }
                if (row == null)
                {
                    // The new row has no Tag. Open Web Page and Reset Attention Flag skip it until
                    // its unit announces itself and ShowJnior replaces it.
                    row = new ListViewItem(cells);
                    lvwJniors.Items.Add(row);
                }
                row.Group = group;
            }
        }
    }
}
