/*
 * Edits a comma-separated devices file in two views: a tree of device nodes with typed, per-column
 * editors, and an optional spreadsheet grid that holds every raw line of the file. LoadStream
 * fills the grid and the tree together. The model's inserted, changed and removed events then keep
 * the grid cells and the row-to-node map in step, and SaveFile writes the grid, not the tree, back
 * to disk. Files come from an embedded template, from local disk, or from a remote unit over
 * telnet and FTP on a background worker. Publishing uploads the saved file and then watches the
 * remote log until the file is ingested. The fields usedRows, usedCols, m_openFileName and
 * _overlay are shared by all of these paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Aga.Controls.Tree;
using System.Collections;
using Aga.Controls.Tree.NodeControls;
using System.Net;
using Common;
using Evraria;
using JniorUpdateLibrary;
using JniorSupportTool.Properties;

namespace JniorSupportTool
{
    /// <summary>
    /// The two DoWork methods run on worker threads. They reach the UI through Invoke, either
    /// directly or through helpers such as CloseOverlay and RequestCredentials; all other handlers
    /// run on the UI thread.
    /// </summary>
    public class DeviceControl : UserControlWithMainMenu
    {
        /// <summary>
        /// Holds whichever background job is current, remote open or publish, so the overlay's
        /// cancel handler can call CancelAsync on it. Each new job replaces it.
        /// </summary>
        BackgroundWorker _worker = null;
        /// <summary>
        /// The progress and log window shown during a background job. CloseOverlay closes it and
        /// sets it back to null, which is why _restart_Status checks for null before appending.
        /// </summary>
        LogOverlayForm _overlay = null;

        #region Initialization

        public DeviceControl()
        {
            InitializeComponent();
        }

        #region Context Menu Properties
        /// <summary>
        /// Hands the host the context menu, whose items call the same methods as the link labels
        /// and buttons.
        /// </summary>
        public override ContextMenuStrip GetMenuStrip() { return contextMenuStrip1; }
        #endregion

        /// <summary>
        /// Wires the tree's node controls to their value and editor handlers, loads the embedded
        /// template, then restores the spreadsheet view setting saved for this user.
        /// </summary>
        private void DeviceControl_Load(object sender, EventArgs e)
        {
            // The grid starts at 50 rows by 100 columns. LoadStream and AddDevice add one row at a
            // time whenever content runs past RowCount; neither adds columns.
            dataGridView1.RowCount = 50;
            dataGridView1.ColumnCount = 100;

            for (int i = 0; i < dataGridView1.Columns.Count - 1; i++)
                dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
           
            

            // The model events must be hooked before LoadTemplateFile, because adding the
            // template's devices raises NodesInserted, which selects nodes and sizes the grid
            // columns.
            tvaDevices.Model = deviceModel;
            deviceModel.NodesChanged += new EventHandler<TreeModelEventArgs>(deviceModel_NodesChanged);
            deviceModel.NodesInserted += new EventHandler<TreeModelEventArgs>(deviceModel_NodesInserted);
            deviceModel.NodesRemoved += new EventHandler<TreeModelEventArgs>(deviceModel_NodesRemoved);
            ntbIpAddress.EditorShowing += new CancelEventHandler(ntbIpAddress_EditorShowing);

            // The type column rebuilds its list each time it opens and reads and writes through
            // DeviceNode.Type in virtual mode.
            nctbType.EditorShowing += new CancelEventHandler(nctbType_EditorShowing);
            nctbType.ValueNeeded += new EventHandler<NodeControlValueEventArgs>(nodeComboType_ValueNeeded);
            nctbType.ValuePushed += new EventHandler<NodeControlValueEventArgs>(nodeComboType_ValuePushed);
            ntbPort.ValueNeeded += new EventHandler<NodeControlValueEventArgs>(ntbPort_ValueNeeded);
            ntbPort.ValuePushed += new EventHandler<NodeControlValueEventArgs>(ntbPort_ValuePushed);

            // The four serial settings share one gate, so they can be edited only for serial types
            // on an RS232 or AUX port.
            ncbBaud.EditorShowing += new CancelEventHandler(serial_EditorShowing);
            ncbDataBits.EditorShowing += new CancelEventHandler(serial_EditorShowing);
            ncbParity.EditorShowing += new CancelEventHandler(serial_EditorShowing);
            ncbStopBits.EditorShowing += new CancelEventHandler(serial_EditorShowing);
            ntbTerminationString.EditorShowing += new CancelEventHandler(ntbTerminationString_EditorShowing);

            // The termination combo shows an empty value as "None" and maps "None" and "Other"
            // back on write.
            ncbTerminationString.ValueNeeded += new EventHandler<NodeControlValueEventArgs>(ncbTerminationString_ValueNeeded);

            ncbTerminationString.ValuePushed += new EventHandler<NodeControlValueEventArgs>(NcbTerminationString_ValuePushed);
            LoadTemplateFile();

            // A missing key or an unparsable value leaves this false, so the grid starts hidden
            // even though the designer marks the menu item as checked.
            bool spreadsheetView = false;
            Microsoft.Win32.RegistryKey spreadSheetKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool\\DeviceTab", true);
            if (spreadSheetKey != null)
            {
                object val = spreadSheetKey.GetValue("SpreadSheetView");
                if (val != null)
                    bool.TryParse(val.ToString(), out spreadsheetView);

            }
            spreadsheetViewToolStripMenuItem.Checked = spreadsheetView;
            splitter1.Visible = spreadsheetView;
            dataGridView1.Visible = spreadsheetView;
            // Changes the grid's z-order, which WinForms docking uses to decide the layout order
            // of the bottom-docked controls.
            dataGridView1.SendToBack();    
        }

        /// <summary>
        /// Reads the template text from the resources as ASCII bytes through a memory stream into
        /// LoadStream. Any exception is swallowed, so a bad template leaves whatever LoadStream had
        /// already built. It is called at load, on close, and when opening a file fails.
        /// </summary>
        private void LoadTemplateFile()
        {
            try
            {
                byte[] byteArray = System.Text.Encoding.ASCII.GetBytes(Resources.template_devices);
                using (System.IO.Stream stream = new System.IO.MemoryStream(byteArray))
                {
                    using (StreamReader file = new StreamReader(stream))
                    {
                        LoadStream(file);
                    }
                }
            }
            catch (Exception) {/* Ignore */}
        }
        /// <summary>
        /// An empty or null TerminationString is shown as "None". Any other value is shown as
        /// stored, for example the literal two characters \r.
        /// </summary>
        private void ncbTerminationString_ValueNeeded(object sender, NodeControlValueEventArgs e)
        {
            DeviceNode node = (DeviceNode)e.Node.Tag;

            if (String.IsNullOrEmpty(node.TerminationString))
            {
                e.Value = "None";
            }
            else
            {
                e.Value = node.TerminationString;
            }
        }

        /// <summary>
        /// "Other" opens an input dialog, and cancelling it leaves the old value. "None" stores an
        /// empty string, which ValueNeeded shows as "None" again. Any other choice, such as \r\n,
        /// is stored as typed. Both comparisons ignore case, and a null value changes nothing.
        /// </summary>
        private void NcbTerminationString_ValuePushed(object sender, NodeControlValueEventArgs e)
        {
            if (e.Value != null)
            {
                DeviceNode node = (DeviceNode)e.Node.Tag;
                if (((string)e.Value).Equals("other", StringComparison.CurrentCultureIgnoreCase))
                {
                    InputDialog input = new InputDialog();
                    if (input.ShowDialog(this, "Enter Termination String", "Enter Termination String") == DialogResult.OK)
                    {
                        node.TerminationString = input.Value;
                    }

                }
                else if (((string)e.Value).Equals("none", StringComparison.CurrentCultureIgnoreCase))
                {
                    node.TerminationString = String.Empty;
                }
                else
                {
                    node.TerminationString = (string)e.Value;
                }
            }
        }

        /// <summary>
        /// Replaces the designer's fixed type list with the names of every entry in
        /// Devices.KnownDevices whose info is an EXTERNAL_DEVICE_INFO, in dictionary order.
        /// </summary>
        void nctbType_EditorShowing(object sender, CancelEventArgs e)
        {
            nctbType.DropDownItems.Clear();
            foreach (KeyValuePair<string,Devices.DEVICE_INFO> item in Devices.KnownDevices)
            {
                if (item.Value is Devices.EXTERNAL_DEVICE_INFO)
                {
                    Devices.DEVICE_INFO di = item.Value;
                    nctbType.DropDownItems.Add(di.TypeName);
                }
            }
        }

        #region NodeEvents
        /// <summary>
        /// Registers the node under its grid row before adding it to the model, so the
        /// NodesInserted handler can write the row that node.Row names. Hashtable.Add throws if two
        /// nodes claim the same row.
        /// </summary>
        private Node AddDevice(string name,string type, string ipAddress, string port,string baud,string dataBits,string parity,string stopBits,string terminationString, int row)
        {
            DeviceNode node = new DeviceNode(name);
            node.Type = type;
            node.IPAddress = ipAddress;
            node.Port = port;
            node.Row = row;
            node.Baud = baud;
            node.DataBits = dataBits;
            node.Parity = parity;
            node.StopBits = stopBits;
            node.TerminationString = terminationString;
            deivceNodesByRow.Add(row, node);
            deviceModel.Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Finds the lowest free suffix by rescanning from the start after every hit. For example,
        /// with New_Device_1 and New_Device_2 present, it returns New_Device_3. The comparison is
        /// case-sensitive.
        /// </summary>
        private string GetNextValidName(string name, TreeModel model)
        {
            int num = 1;
            for (int i = 0; i < model.Nodes.Count; i++)
            {
                Node node = model.Nodes[i];
                if (node.Text.Equals(name + "_" + num))
                {
                    num++;
                    i = -1;
                }
            }

            return name + "_" + num;
        }

        private void btnAddDevice_Click(object sender, EventArgs e)
        {
            AddDevice();
        }

        /// <summary>
        /// Appends a blank device after the last used line of the file. usedRows grows first, so
        /// the new node's row is the old usedRows value. If that row passes RowCount, one grid row
        /// is added to hold it.
        /// </summary>
        private void AddDevice()
        {
            FileChanged = true;
            usedRows++;
            if (usedRows > dataGridView1.RowCount)
            {
                dataGridView1.RowCount++;
            }
            // Every field but the name starts empty, so the type must be chosen before the
            // type-dependent editors will open.
            AddDevice(GetNextValidName("New_Device",deviceModel),String.Empty, String.Empty, String.Empty,String.Empty,String.Empty,String.Empty,String.Empty,String.Empty, usedRows - 1);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            RemoveDevice();
        }

        /// <summary>
        /// Asks for confirmation before checking the selection.
        /// </summary>
        private void RemoveDevice(){
            if (MessageBox.Show(this, "Are you sure you want to remove the selected Device?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Only a selected node is detached. Clearing its parent takes it out of the model,
                // and the NodesRemoved handler then closes the gap in the grid and renumbers the
                // later nodes.
                if(tvaDevices.SelectedNode != null){
                    FileChanged = true;
                    (tvaDevices.SelectedNode.Tag as Node).Parent = null;
                }
            }
        }
        #endregion

        #region deviceModel events

        /// <summary>
        /// Copies the node's nine fields into its grid row in file column order (name, type, IP,
        /// port, baud, data bits, parity, stop bits, termination) and selects the node in the tree.
        /// </summary>
        void deviceModel_NodesInserted(object sender, TreeModelEventArgs args)
        {
            foreach (DeviceNode node in args.Children)
            {
                int row = node.Row;
                dataGridView1.Rows[row].Cells[0].Value = node.Text;
                dataGridView1.Rows[row].Cells[1].Value = node.Type;
                dataGridView1.Rows[row].Cells[2].Value = node.IPAddress;
                dataGridView1.Rows[row].Cells[3].Value = node.Port;
                dataGridView1.Rows[row].Cells[4].Value = node.Baud;
                dataGridView1.Rows[row].Cells[5].Value = node.DataBits;
                dataGridView1.Rows[row].Cells[6].Value = node.Parity;
                dataGridView1.Rows[row].Cells[7].Value = node.StopBits;
                dataGridView1.Rows[row].Cells[8].Value = node.TerminationString;
                // Each inserted node is selected in turn, so after a file load the last device
                // ends up selected, and SelectionChanged shades its grid row.
                TreeNodeAdv adv = tvaDevices.FindNodeByTag(node);
                tvaDevices.SelectedNode = adv;
                
            }
            // Sizes only the columns that hold file content, up to usedCols.
            for (int col = 0; col < usedCols; col++)
            {
                FormUtils.AutoSizeDataGridColumn(dataGridView1, col);
            }
        }

        /// <summary>
        /// Closes the gap left by a removed device by shifting every later grid row up by one and
        /// renumbering the nodes that follow. Example: with usedRows 5, removing the node on row 2
        /// copies rows 3 and 4 up, sets their nodes' Row to 2 and 3, and leaves usedRows at 4.
        /// </summary>
        void deviceModel_NodesRemoved(object sender, TreeModelEventArgs args)
        {
            foreach (DeviceNode node in args.Children)
            {
                int row = node.Row;
                // The key is dropped first, so the slot can be reassigned to the next node in the
                // shift loop below.
                deivceNodesByRow.Remove(row);
                deviceModel.Nodes.Remove(node);
                while (row < usedRows)
                {
                    for (int col = 0; col < usedCols; col++)
                    {
                        // The bounds check stops the last grid row from reading past RowCount;
                        // that row is filled with null instead.
                        dataGridView1[col, row].Value = (row + 1 < dataGridView1.RowCount) ? dataGridView1[col, row + 1].Value : null;
                    }

                    // Rows above the device header have no node, so only rows that are mapped move
                    // their node along.
                    if (deivceNodesByRow.ContainsKey(row + 1))
                    {
                        deivceNodesByRow[row] = deivceNodesByRow[row + 1];
                        ((DeviceNode)deivceNodesByRow[row]).Row = row;
                    }
                    row++;
                }
                usedRows--;
                // After the shift, the last key duplicates the node now on the row above it, so it
                // is removed.
                deivceNodesByRow.Remove(usedRows);
            }
        }

        /// <summary>
        /// Any edit in the tree marks the file dirty and rewrites the node's whole grid row. Edits
        /// reach the saved file only this way, because SaveFile writes the grid.
        /// </summary>
        void deviceModel_NodesChanged(object sender, TreeModelEventArgs args)
        {
            FileChanged = true;
            foreach (DeviceNode node in args.Children)
            {
                int row = node.Row;
                dataGridView1.Rows[row].Cells[0].Value = node.Text;
                dataGridView1.Rows[row].Cells[1].Value = node.Type;
                dataGridView1.Rows[row].Cells[2].Value = node.IPAddress;
                dataGridView1.Rows[row].Cells[3].Value = node.Port;
                dataGridView1.Rows[row].Cells[4].Value = node.Baud;
                dataGridView1.Rows[row].Cells[5].Value = node.DataBits;
                dataGridView1.Rows[row].Cells[6].Value = node.Parity;
                dataGridView1.Rows[row].Cells[7].Value = node.StopBits;
                dataGridView1.Rows[row].Cells[8].Value = node.TerminationString;
            }
            for (int col = 0; col < usedCols; col++)
            {
                FormUtils.AutoSizeDataGridColumn(dataGridView1, col);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Enables removal when something is selected, moves the grey shading to the selected
        /// device's grid row, and binds the port column to the editor that matches the device type.
        /// </summary>
        private void tvaDevices_SelectionChanged(object sender, EventArgs e)
        {
            TreeViewAdv adv = (TreeViewAdv)sender;
            btnRemove.Enabled = adv.SelectedNodes.Count > 0;
            removeToolStripMenuItem.Enabled = adv.SelectedNodes.Count > 0;
            // highlightedRow starts at 0, so the first selection clears row 0's colour without
            // harm.
            dataGridView1.Rows[highlightedRow].DefaultCellStyle.BackColor = Color.White;
            
            TreeNodeAdv node = adv.SelectedNode;    
            if(node != null){
                DeviceNode devNode = (DeviceNode)node.Tag;

                if (devNode != null)
                {
                    int row = devNode.Row;
                    dataGridView1.Rows[row].DefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
                    highlightedRow = row;
                    // Only types found in KnownDevices as external devices change the binding. A
                    // null or unknown type keeps whichever port editor was bound before.
                    if (devNode.Type != null && Devices.KnownDevices.ContainsKey(devNode.Type))
                    {
                        if (Devices.KnownDevices[devNode.Type] is Devices.EXTERNAL_DEVICE_INFO)
                        {
                            Devices.EXTERNAL_DEVICE_INFO deviceInfo = (Devices.EXTERNAL_DEVICE_INFO)Devices.KnownDevices[devNode.Type];
                            if (deviceInfo.IsSerial)
                            {
                                // Serial types edit the port with the drop-down that offers AUX
                                // and RS232; all other external types use the free text box.
                                ntbPort.ParentColumn = null;
                                ncbPort.ParentColumn = tcPort;

                            }
                            else
                            {
                                ntbPort.ParentColumn = tcPort;
                                ncbPort.ParentColumn = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The IP address can be edited only for a known external type that reports Ethernet. With
        /// no selection, or an unknown type, the dictionary lookup throws and the catch cancels the
        /// edit. A known type that is not external leaves Cancel as it was passed in.
        /// </summary>
        private void ntbIpAddress_EditorShowing(object sender, CancelEventArgs e)
        {
            DeviceNode n = null;
            if (tvaDevices.SelectedNode != null)
            {
                n = (DeviceNode)tvaDevices.SelectedNode.Tag;
            }else{
                e.Cancel=false;
            }
            try
            {
                if (Devices.KnownDevices[n.Type] is Devices.EXTERNAL_DEVICE_INFO)
                {
                    Devices.EXTERNAL_DEVICE_INFO deviceInfo = (Devices.EXTERNAL_DEVICE_INFO)Devices.KnownDevices[n.Type];
                    e.Cancel = (n.Type == null) || (!deviceInfo.IsEthernet);
                }

            }catch(Exception){
                e.Cancel = true;
            } 
        }

        /// <summary>
        /// A serial setting opens only when a device is selected, its type is a known external type
        /// with IsSerial set, and its port is exactly "RS232" or "AUX".
        /// </summary>
        private void serial_EditorShowing(object sender, CancelEventArgs e)
        {
            DeviceNode n = null;
            if (tvaDevices.SelectedNode != null)
            {
                n = (DeviceNode)tvaDevices.SelectedNode.Tag;
            }

            if ((n == null) || (n.Type == null))
            {
                e.Cancel = true;
            }
            else
            {
                bool retVal = false;
                if (Devices.KnownDevices.ContainsKey(n.Type))
                {
                    if (Devices.KnownDevices[n.Type] is Devices.EXTERNAL_DEVICE_INFO)
                    {
                        Devices.EXTERNAL_DEVICE_INFO deviceInfo = (Devices.EXTERNAL_DEVICE_INFO)Devices.KnownDevices[n.Type];
                        retVal = deviceInfo.IsSerial;
                    }
                }

                // The port check is case-sensitive. Example: a serial type with Port "RS232" opens
                // the editor, while Port "rs232" or "4000" cancels it.
                retVal = ((n.Port!=null) && (n.Port.Equals("RS232") || n.Port.Equals("AUX"))) && (retVal);
                e.Cancel = !retVal;

            }
        }

        /// <summary>
        /// Blocks the termination text box until the selected device has a type.
        /// </summary>
        private void ntbTerminationString_EditorShowing(object sender, CancelEventArgs e)
        {
            DeviceNode n = null;
            if (tvaDevices.SelectedNode != null)
            {
                n = (DeviceNode)tvaDevices.SelectedNode.Tag;
            }

            if ((n == null) || (n.Type == null))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Supplies the stored termination string only once the device has a port; otherwise it
        /// supplies null.
        /// </summary>
        private void ntbTerminationString_ValueNeeded(object sender, NodeControlValueEventArgs args)
        {
            if (args.Node.Tag != null)
            {
                DeviceNode n = (DeviceNode)args.Node.Tag;

                if ((n.Port != null))
                {
                    args.Value = n.TerminationString;
                }
                else
                {
                    args.Value = null;
                }
            }
        }
        /// <summary>
        /// Supplies the port in virtual mode, or null when it is unset. The node's Tag is
        /// null-checked before it is cast.
        /// </summary>
        private void ntbPort_ValueNeeded(object sender, NodeControlValueEventArgs args)
        {
            if (args.Node.Tag != null)
            {
                DeviceNode n = (DeviceNode)args.Node.Tag;

                if ((n.Port != null))
                {
                    args.Value = n.Port;
                }
                else
                {
                    args.Value = null;
                }
            }
        }

        /// <summary>
        /// Checks a typed port against the device type before storing it. A failed check shows an
        /// error and leaves Port unchanged.
        /// </summary>
        private void ntbPort_ValuePushed(
            object sender,
            NodeControlValueEventArgs args)
        {
            if (args.Value == null) return;
            DeviceNode n = (DeviceNode)args.Node.Tag;

            bool retVal = true;
            // Only these two type names get the serial rule. Every other type, including an unset
            // one, must be numeric.
            if (("RAW SERIAL".Equals(n.Type) || "NEC VT700 SERIAL".Equals(n.Type)))
            {
                // The value is upper-cased before the check, so "aux" is accepted and stored as
                // "AUX".
                args.Value = args.Value.ToString().ToUpper();
                retVal = (args.Value.Equals("RS232") || args.Value.Equals("AUX"));
            }
            else
            {
                // For other types any value that Common.Validation.IsNumeric accepts is stored,
                // for example "4352". A value such as "abc" is rejected.
                retVal = Common.Validation.IsNumeric(args.Value.ToString());
            }

            if (retVal)
            {
                n.Port = args.Value.ToString();
            }
            else
            {
                MessageBox.Show(this.Parent, "Invalid Port Selection for Given Device Type. For Ethernet Devices\r\n" +
                    "enter a valid numeric port number between 1 and 65535.  For serial\r\n" +
                    "devices enter either RS232 or AUX", "Invalid Port",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Leaves Value untouched when the node has no type, so the cell shows nothing.
        /// </summary>
        private void nodeComboType_ValueNeeded(object sender, NodeControlValueEventArgs args)
        {
            if (args.Node.Tag != null)
            {
                if (((DeviceNode)args.Node.Tag).Type != null)
                {
                    args.Value = ((DeviceNode)args.Node.Tag).Type;
                }
            }
        }

        /// <summary>
        /// Stores the chosen type, switches the port editor for serial or network use, then settles
        /// the port. A type with several Ethernet ports gets a pick list; a type with one port gets
        /// an offer of that port's default.
        /// </summary>
        private void nodeComboType_ValuePushed(
                        object sender,
                        NodeControlValueEventArgs args)
        {
            DeviceNode n = (DeviceNode)args.Node.Tag;
            try
            {
                if (args.Value != null)
                {
                    // The type is stored before the lookup. If the lookup then throws for an
                    // unknown name, the catch logs the error and the new type stays in place.
                    n.Type = args.Value.ToString();

                    if (Devices.KnownDevices[n.Type] is Devices.EXTERNAL_DEVICE_INFO)
                    {
                        Devices.EXTERNAL_DEVICE_INFO deviceInfo = (Devices.EXTERNAL_DEVICE_INFO)Devices.KnownDevices[n.Type];

                        int defaultPort = 0;

                        if (deviceInfo.IsSerial)
                        {
                            ntbPort.ParentColumn = null;
                            ncbPort.ParentColumn = tcPort;

                        }
                        else
                        {
                            ntbPort.ParentColumn = tcPort;
                            ncbPort.ParentColumn = null;
                        }

                        Devices.PORT_INFO[] ethernetPorts = deviceInfo.EthernetPorts;
                        // Each entry reads "definition - number", and the number after the
                        // separator becomes the port.
                        if (ethernetPorts.Length > 1)
                        {
                            List<string> ports = new List<string>();
                            foreach (Devices.PORT_INFO info in ethernetPorts)
                            {
                                ports.Add(info.portDefinition + " - " + info.portNumber);
                            }

                            // Each test is an exact match, so Shift alone or Ctrl alone adds the
                            // extra entry, but both held together do not.
                            bool shifted = (Control.ModifierKeys == Keys.Shift);
                            bool controlled = (Control.ModifierKeys == Keys.Control);
                            if (shifted || controlled)
                            {
                                ports.Add("Pulse - 43731");
                            }

                            SelectItems frm = new SelectItems();
                            frm.SetItems(ports.ToArray());
                            frm.PreSelected = false;
                            frm.MultipleSelectionAllowed = false;
                            frm.Text = "Select Ethernet Port";

                            if (frm.ShowDialog(this) == DialogResult.OK)
                            {
                                if (frm.SelectedItems.Length > 0)
                                {
                                    string p = frm.SelectedItems[0];
                                    int port = 0;
                                    // Parses the text after " - ". Example: "Pulse - 43731" gives
                                    // 43731. Text that will not parse gives 0, which is still
                                    // stored as "0".
                                    int.TryParse(p.Substring(p.IndexOf(" - ") + 3), out port);
                                    n.Port = port.ToString();
                                }
                            }
                        }
                        else
                        {
                            // With a single port, the user is offered its default only when it is
                            // non-zero and differs from the current port. Example: default 5000
                            // with an empty Port (parsed as 0) asks; a Port of "5000" does not
                            // ask.
                            defaultPort = ethernetPorts[0].portNumber;
                            int nodePort = 0;
                            int.TryParse(n.Port, out nodePort);
                            if ((defaultPort != 0) && (defaultPort != nodePort))
                            {
                                if (MessageBox.Show(this, "The default port for this projector type is " + defaultPort.ToString() +
                                    ".\r\nWould you like to change your setting to match the default?",
                                    "Select Default Port?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    n.Port = defaultPort.ToString();
                                }
                            }
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }
        #endregion

        #region File IO
        /// <summary>
        /// The delegate lets LoadFile re-run itself on the UI thread through Invoke.
        /// </summary>
        delegate void LoadFileHandler(string filename);
        private void LoadFile(string filename)
        {
            // LoadFile is also reached from the download completion handler, so it moves itself
            // onto the UI thread before touching any controls.
            if (this.InvokeRequired)
            {
                this.Invoke(new LoadFileHandler(LoadFile), filename);
                return;
            }

            try
            {
                FileInfo fi = new FileInfo(filename);
                // An empty file is reported the same way as a missing one, and the current
                // contents are kept.
                if (!fi.Exists || fi.Length == 0)
                {
                    MessageBox.Show(this.Parent, filename + " file does not exist");
                    return;
                }
                FormUtils.SetControlText(this, lblWorkingFile, "Working File : " + filename);
                // The name is recorded before parsing. If parsing throws, the catch loads the
                // template and resets the name to null, so a half-loaded file is never saved under
                // the old name.
                m_openFileName = filename;
                // LoadStream closes this reader on both success and failure.
                LoadStream(new StreamReader(filename));
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Cannot open file", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                AppLog.Error(ex);
                LoadTemplateFile();
                m_openFileName = null;
                FormUtils.SetControlText(this, lblWorkingFile, "Working File : < New File >");
            }
        }

        /// <summary>
        /// Rebuilds the grid and the model from CSV text. Every line becomes a grid row in file
        /// order. Lines after the one whose first field is "Device Name" also become device nodes
        /// whose Row is their line index, so SaveFile can write the grid back with the header lines
        /// in place.
        /// </summary>
        private void LoadStream(StreamReader streamReader)
        {
            try
            {
                // Clears the old map, the old nodes and the old cells within the previous extent
                // before the counters are reset.
                deivceNodesByRow.Clear();
                deviceModel.Nodes.Clear();
                for (int r = 0; r < usedRows; r++)
                {
                    for (int c = 0; c < usedCols; c++)
                    {
                        this.dataGridView1[c, r].Value = null;
                    }
                }
                usedRows = 0;
                usedCols = 0;
                bool deviceRow = false;
                string line = streamReader.ReadLine();
                int row = 0;
                while (line != null)
                {
                    // A plain comma split with no quoting, so a field that contains a comma
                    // spreads into the next columns.
                    string[] temp = line.Split(',');
                    // Pads each line to at least nine fields so AddDevice can always read
                    // values[0] to values[8]. Example: "A,B" gives nine entries with seven nulls,
                    // while a 12-field line keeps all 12.
                    string[] values = new string[Math.Max(9, temp.Length)];
                    for (int i = 0; i < temp.Length; i++)
                    {
                        values[i] = temp[i];
                    }

                    // usedCols tracks the widest line. Because of the padding it is at least 9
                    // once any line is read.
                    if (values.Length > usedCols)
                    {
                        usedCols = values.Length;
                    }

                    if (row >= dataGridView1.RowCount)
                    {
                        dataGridView1.RowCount++;
                    }
                    for (int col = 0; col < values.Length; col++)
                    {
                        this.dataGridView1.Rows[row].Cells[col].Value = values[col];
                    }

                    // The device flag is tested before the header check, so the header row itself
                    // never becomes a device.
                    if (deviceRow)
                    {
                        AddDevice(values[0], values[1], values[2], values[3], values[4], values[5], values[6], values[7], values[8], row);
                    }
                    // The match is exact and case-sensitive. values[0] is never null because Split
                    // always returns at least one element.
                    if (values[0].Equals("Device Name"))
                    {
                        deviceRow = true;
                    }
                    line = streamReader.ReadLine();
                    row++;
                    // usedRows always equals the number of lines read so far, which is the extent
                    // that SaveFile writes.
                    usedRows = row;
                }

                // Closes the reader here because callers do not own its lifetime.
                streamReader.Close();
                for (int col = 0; col < usedCols; col++)
                {
                    FormUtils.AutoSizeDataGridColumn(dataGridView1, col);
                }
                // Adding the devices raised only NodesInserted, so clearing the dirty flag here
                // also disables Close and Publish.
                FileChanged = false;
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
                streamReader.Close();
                throw;
            }
        }

        /// <summary>
        /// Rejects the chosen name before the dialog closes. Examples: "template_a.csv" is refused,
        /// "Devices.csv" is refused because the test is case-sensitive, and "devices_site.csv" is
        /// accepted. The suffix test checks "csv" without the dot.
        /// </summary>
        void sfd_FileOk(object sender, CancelEventArgs e)
        {
            SaveFileDialog sfd = (SaveFileDialog)sender;
            sfd.InitialDirectory = Constants.FILES_FOLDER;
            FileInfo fi = new FileInfo(sfd.FileName);
            bool retVal = true;
            if (fi.Name.StartsWith("template_"))
            {
                MessageBox.Show(this.Parent, "You can not overwrite the template file.\r\nPlease select a different file name.", "Overwrite template file failed",
                            MessageBoxButtons.OK);

                retVal = false;
            }
            else if (!(fi.Name.StartsWith("devices") && fi.Name.EndsWith("csv")))
            {
                MessageBox.Show(this.Parent, "The file name you specify must start with \"devices\" and end in \".csv\".\r\nPlease select a different file name.", "Bad name specified",
                            MessageBoxButtons.OK);

                retVal = false;
            }
            e.Cancel = !retVal;
        }

        /// <summary>
        /// Returns the chosen path with spaces in the file name turned into underscores, or null if
        /// the user cancels.
        /// </summary>
        private string GetSaveFileName()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Constants.FILES_FOLDER;
            sfd.AddExtension = true;
            sfd.DefaultExt = "csv";
            sfd.FileOk += new CancelEventHandler(sfd_FileOk);
            // With no open file, the suggestion falls through to "devices_", the same as when a
            // template is open.
            if (m_openFileName == null)
                m_openFileName = "template_";
            FileInfo fi = new FileInfo(m_openFileName);
            if (!fi.Name.StartsWith("template_"))
            {
                sfd.FileName = m_openFileName;
            }else
                sfd.FileName = "devices_";

            sfd.Filter = "CSV (*.csv) | ipprofile*.csv;devices*.csv";
            if (sfd.ShowDialog(this) == DialogResult.OK)
            {
                fi = new FileInfo(sfd.FileName);
                // Example: "devices new.csv" becomes "devices_new.csv" in the same folder.
                return Path.Combine(fi.Directory.ToString(), fi.Name.Replace(' ', '_'));
            }
            return null;
        }
        /// <summary>
        /// Saves to the given path, or asks for a new one when the path is null, names a template,
        /// or does not look like a devices or ipprofile CSV. It returns false only when that dialog
        /// is cancelled.
        /// </summary>
        private bool SaveFile(string filename)
        {
            // ShouldShowFile accepts names that start with "device" or "ipprofile", so an opened
            // ipprofile file saves in place without the dialog. The dialog itself accepts only
            // names that start with "devices".
            if((filename == null ) || (Path.GetFileName(filename).StartsWith("template_"))
                || !ShouldShowFile(Path.GetFileName(filename)))
            {
                filename = GetSaveFileName();
                if (filename == null)
                    return false;
            } 
            
            FileInfo fi = new FileInfo(filename);
            if (!fi.Exists)
            {
                fi.Create().Close();
            
            }

            // Writes used rows by used columns, joined with commas, with null cells left empty.
            // Example: cells "A", null and "C" give the line "A,,C". Lines above the device header
            // are written back unchanged.
            StreamWriter sw = new StreamWriter(filename);
            for (int row = 0; row < usedRows; row++)
            {
                string line = string.Empty;
                for (int col = 0; col < usedCols; col++)
                {
                    if (col != 0) line += ",";
                    if (dataGridView1.Rows[row].Cells[col].Value != null)
                    {
                        line += dataGridView1.Rows[row].Cells[col].Value.ToString();
                    }
                }
                sw.WriteLine(line);
            }
            sw.Close();

            FormUtils.SetControlText(this, lblWorkingFile, "Working File : " + filename);
            m_openFileName = filename;
            // Clearing the flag disables Close and Publish, and SaveAs and PublishToJnior turn
            // them back on.
            FileChanged = false;

            return true;

        }
        #endregion

        #region open local file
        private void linkOpenLocalFile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenLicalFile();
        }

        /// <summary>
        /// Shows an open dialog in the shared files folder, then loads the chosen file.
        /// </summary>
        private void OpenLicalFile(){
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Title = "Open Devices File";
                ofd.InitialDirectory = Constants.FILES_FOLDER;
                ofd.Filter = "CSV (*.csv) | ipprofile*.csv;devices*.csv|All Files(*.*) | *.*";
                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    LoadFile(ofd.FileName);
                    // LoadFile clears FileChanged, which disables Close and Publish, so they are
                    // turned back on here after an open.
                    FormUtils.EnableControl(this, linkClose, true);
                    FormUtils.EnableControl(this, linkFileSaveAs, true);
                    FormUtils.EnableControl(this, linkPublishToJnior, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Matches names by prefix and by the ".csv" suffix, both case-sensitively.
        /// </summary>
        bool ShouldShowFile(string text)
        {
            return (text.StartsWith("device") || text.StartsWith("ipprofile")) && text.EndsWith(".csv");
        }

        #endregion
        #region Open Remote File
        private void linkOpenRemoteFile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenRemoteFile();
        }
        #endregion
        #region Open Remote File
        /// <summary>
        /// Lets the user pick one unit, shows a cancellable overlay, disables this control, and
        /// passes the chosen unit to a background worker. The control is enabled again only through
        /// CloseOverlay.
        /// </summary>
        private void OpenRemoteFile()
        {

            JniorSelection frm = new JniorSelection();
            frm.MultiSelect = false;
            if (frm.ShowDialog(this) == DialogResult.Cancel) return;
            if (frm.SelectedJniors == null || frm.SelectedJniors.Length == 0) return;
            Evraria.JniorInfo device = frm.SelectedJniors[0];

            #region ShowOverlay
            _overlay = new LogOverlayForm();
            _overlay.SetParent(this);
            _overlay.Cancelable = true;
            _overlay.Canceled += new EventHandler(_overlay_Canceled);
            _overlay.Text = "Opening Remote Device File...";
            _overlay.Show(this);

            #endregion
            this.Enabled = false;
            BackgroundWorker getDevicesFileWorker = new BackgroundWorker();
            _worker = getDevicesFileWorker;
            getDevicesFileWorker.DoWork += new DoWorkEventHandler(GetDevicesFileWorker_DoWork);
            getDevicesFileWorker.WorkerSupportsCancellation = true;
            getDevicesFileWorker.WorkerReportsProgress = true;
            getDevicesFileWorker.RunWorkerAsync(device);




        }

        /// <summary>
        /// Closes the overlay at once. The worker stops at its next CancellationPending check.
        /// </summary>
        void _overlay_Canceled(object sender, EventArgs e)
        {
            _overlay.AppendLog("Cancelling...");
            _worker.CancelAsync();
            CloseOverlay();
        }

        /// <summary>
        /// Runs on the worker thread. It opens telnet on port 23, lists the root folder, and keeps
        /// only names that start with "devices" and end in ".csv". It downloads the file only when
        /// exactly one is found. With several, it offers to delete the extras and lists the folder
        /// again. With none, it warns and stops.
        /// </summary>
        private void GetDevicesFileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            
            BackgroundWorker worker =(BackgroundWorker)sender;

            Evraria.JniorInfo jnior = (Evraria.JniorInfo)e.Argument;
            _overlay.AppendLog("Opening telnet connection to " + jnior.IPAddress +":23\r\n");
            TelnetClient client = new TelnetClient(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            // The telnet client calls this handler when it needs a login. The handler shows the
            // dialog on the UI thread.
            client.RequestCredentials += new JniorUpdateLibrary.Delegates.RequestCredentialsHandler(RequestCredentials);
            if (worker.CancellationPending)
            {
                CloseOverlay();
                return;
            }

            if (client.Connect(jnior, 23))
            {
                _overlay.AppendLog("Connected to " + jnior.IPAddress + ":23\r\n");
            }else
            {
                MessageBox.Show(this, "Unable to connect to " + jnior.IPAddress, "Unable to connect",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                CloseOverlay();
                return;
            }
            // Loops so the root folder is listed again after extra files are deleted. Only the
            // single-file branch breaks out of the loop.
            while (true)
            {
                if (worker.CancellationPending)
                {
                    CloseOverlay();
                    return;
                }
                _overlay.AppendLog("Get the root file listing...\r\n");
                string retVal = client.SendCommand("ls");

                // The listing is split on CRLF. Only whole lines that match the name pattern are
                // kept.
                string[] lines = retVal.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                List<string> deviceList = new List<string>();
                foreach (string line in lines)
                {
                    if (line.StartsWith("devices") && line.EndsWith(".csv"))
                    {
                        deviceList.Add(line);
                    }
                }

                if (deviceList.Count == 0)
                {
                    string outText = "There are no valid device files to open\r\n";
                    _overlay.AppendLog(outText);
                    this.Invoke(new MethodInvoker(() =>
                    {
                        MessageBox.Show(this, outText, null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }));

                    CloseOverlay();  
                    return;
                }


                // The dialogs run on the UI thread through Invoke, and their results are copied
                // back into the captured local variable.
                if (deviceList.Count > 1)
                {
                    string outText = "There are more than one device files loaded on the JNIOR\r\n";
                    _overlay.AppendLog(outText);
                    DialogResult messageResult = DialogResult.No;
                    this.Invoke(new MethodInvoker(() =>
                    {
                        messageResult = MessageBox.Show(this, outText + "Would you like to remove the extra file(s)?", null
                            , MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    }));
                    if (messageResult == DialogResult.Yes)
                    {
                        SelectItems selectItemsFrm = new SelectItems();
                        selectItemsFrm.SetItems(deviceList.ToArray());
                        this.Invoke(new MethodInvoker(() =>
                        {
                            messageResult = selectItemsFrm.ShowDialog(this);
                        }));
                        // Cancelling the pick list, or answering No above, ends the open without
                        // downloading anything.
                        if (messageResult == DialogResult.OK)
                        {
                            string[] deleteFiles = selectItemsFrm.SelectedItems;
                            if ((deleteFiles != null) && (deleteFiles.Length > 0))
                            {
                                foreach (string filename in deleteFiles)
                                {
                                    _overlay.AppendLog("Delete " + filename);
                                    client.SendCommand("rm " + filename);
                                }
                            }
                        }
                        else
                        {
                            CloseOverlay();
                            return;
                        }
                    }
                    else
                    {
                        CloseOverlay();
                        return;
                    }


                }
                else
                {         
                    if (worker.CancellationPending)
                    {
                        CloseOverlay();
                        return;
                    }
                    JniorUpdateLibrary.FTP.FtpFileInfo ffiDevice = new JniorUpdateLibrary.FTP.FtpFileInfo();

                    ffiDevice.Name = deviceList[0];
                    ffiDevice.ParentDirectory = "/";
                    _overlay.AppendLog("Downloading " + ffiDevice.Name + "...\r\n");
                    JniorUpdateLibrary.FTP.FtpDownload deviceFileDownload = new JniorUpdateLibrary.FTP.FtpDownload(jnior.IPAddress, ffiDevice);
                    deviceFileDownload.Credentials = jnior.Credentials;
                    deviceFileDownload.RunWorkerCompleted += new RunWorkerCompletedEventHandler(devicesFileDownload_RunWorkerCompleted);
                    deviceFileDownload.ProgressChanged += new ProgressChangedEventHandler(devicesFileDownload_ProgressChanged);
                    // The completion handler saves and loads the file and closes the overlay. This
                    // method only breaks out of the loop.
                    deviceFileDownload.DownloadFiles();
                    break;
                }
            }
        }


        /// <summary>
        /// Mirrors the download percentage onto the overlay bar.
        /// </summary>
        private void devicesFileDownload_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            _overlay.SetPercentage(e.ProgressPercentage);
            Console.WriteLine(e.ProgressPercentage);
        }

        /// <summary>
        /// Saves the downloaded file into a folder under the shared files folder, named from the
        /// unit's address, an underscore and a yyMMdd stamp of today. It then loads that copy and
        /// enables the file links.
        /// </summary>
        private void devicesFileDownload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            JniorUpdateLibrary.FTP.FtpDownload fd = (JniorUpdateLibrary.FTP.FtpDownload)sender;
            _overlay.AppendLog(fd.GetFileInfo().Name + " downloaded\r\n");
            
            // CreateDirectory returns the existing folder if there is one, so a second download on
            // the same day reuses it.
            DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Constants.FILES_FOLDER, fd.IpAddress + DateTime.Now.ToString("_yyMMdd")));
            string filename = Path.Combine(dir.FullName, fd.Name);
            fd.SaveAs(filename);
            LoadFile(filename);
            FormUtils.EnableControl(this, linkClose, false);
            FormUtils.EnableControl(this, linkClose, true);
            FormUtils.EnableControl(this, linkFileSaveAs, true);
            FormUtils.EnableControl(this, linkPublishToJnior, true);
            CloseOverlay();

        }

        /// <summary>
        /// Runs on the telnet client's thread. Invoke shows the login dialog on the UI thread and
        /// returns its result back to that thread. Cancelling returns null. Otherwise the name and
        /// password are stored on the unit's info before the credential is built.
        /// </summary>
        NetworkCredential RequestCredentials(object sender)
        {
            AppLog.Info("Devices Control Request Credentials");

            return (NetworkCredential)this.Invoke(new JniorUpdateLibrary.Delegates.RequestCredentialsHandler(delegate(object s)
            {
                TelnetClient client = sender as TelnetClient;
                Evraria.JniorInfo jniorInfo = client.JniorInfo;
                LoginDialog ld = new LoginDialog(jniorInfo.IPAddress);
                if (DialogResult.Cancel == ld.ShowDialog(this))
                {
                    return null;
                }
                jniorInfo.UserName = ld.UserName;
                jniorInfo.Password = ld.Password;
                return new NetworkCredential(jniorInfo.UserName, jniorInfo.Password);
            }), sender);
            
        }

        #endregion

        #region close links
        private void linkClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
           CloseFile();
        }

        /// <summary>
        /// Offers to save a dirty file, then replaces the contents with the template. Yes saves
        /// first, and if that save is cancelled nothing is closed. No discards the changes. Cancel
        /// keeps everything.
        /// </summary>
        private void CloseFile()
        {
            DialogResult result = DialogResult.OK;
            if (FileChanged)
            {
                result = MessageBox.Show(this.Parent, "Would you like to Save Changes?", "Save Changes", MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Yes)
                {
                    if (!SaveFile(m_openFileName)) return;
                }
            }

            if (result != DialogResult.Cancel)
            {
                LoadTemplateFile();
                FileChanged = false;
                m_openFileName = null;
                FormUtils.SetControlText(this, lblWorkingFile, "Working File : < New File >");
            }
        }
        #endregion
        #region SaveAs Link
        private void linkFileSaveAs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SaveAs();
        }
        /// <summary>
        /// Passing null forces the save dialog even when a file is already open.
        /// </summary>
        private void SaveAs(){
            if (!SaveFile(null))
            {
                return;
            }
            FileChanged = false;
            FormUtils.EnableControl(this, linkClose, true);
            FormUtils.EnableControl(this, linkPublishToJnior, true);
        }
        #endregion
        #region Publish to Jnior link
        private void linkPublishtoJnior_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            PublishToJnior();
        }
        /// <summary>
        /// Requires a saved, unchanged file on disk, because the worker uploads the file at
        /// m_openFileName rather than the grid. It then picks a unit and starts the publish worker
        /// behind a cancellable overlay.
        /// </summary>
        private void PublishToJnior(){
             DialogResult result = DialogResult.No;
            // A declined save prompt ends the publish here.
            if (FileChanged || m_openFileName == null)
            {
                result = MessageBox.Show(this.Parent, "You must save your changes before the file can be uploaded to the JNIOR?", "Save Changes", MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    if (!SaveFile(m_openFileName)) return;
                    FormUtils.EnableControl(this, linkClose, true);
                    FormUtils.EnableControl(this, linkPublishToJnior, true);
                }
                else{
                    return;
                }
            }

            JniorSelection frm = new JniorSelection();
            frm.MultiSelect = false;
            if (frm.ShowDialog(this) == DialogResult.Cancel) return;
            if (frm.SelectedJniors == null || frm.SelectedJniors.Length == 0) return;
            Evraria.JniorInfo device = frm.SelectedJniors[0];
            // Disabled until CloseOverlay runs from the worker, the restart completion or a
            // cancel.
            this.Enabled = false;
            #region ShowOverlay
            _overlay = new LogOverlayForm();
            _overlay.SetParent(this);
            _overlay.Cancelable = true;
            _overlay.Canceled += new EventHandler(_overlay_Canceled);
            _overlay.Text = "Publishing Device File...";
            _overlay.Show(this);

            #endregion
            BackgroundWorker publishDeviceFileWorker = new BackgroundWorker();
            _worker = publishDeviceFileWorker;
            publishDeviceFileWorker.DoWork += new DoWorkEventHandler(publishDeviceFileWorker_DoWork);
            publishDeviceFileWorker.WorkerSupportsCancellation = true;
            publishDeviceFileWorker.WorkerReportsProgress = true;
            publishDeviceFileWorker.RunWorkerAsync(device);
        }
        #endregion

        /// <summary>
        /// Runs on the worker thread. It connects over telnet and clears other device files on the
        /// unit, with consent. It starts an FTP upload and snapshots the remote log, waits for the
        /// upload, then decides from the process list whether to report, offer a restart, or watch
        /// the log for the load result.
        /// </summary>
        private void publishDeviceFileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            Evraria.JniorInfo jnior = (Evraria.JniorInfo)e.Argument;
            FileInfo deviceFile = new FileInfo(m_openFileName);
            // The underscored name matches the uploaded name, so a remote file with that same name
            // is not offered for deletion.
            string devicesFile = deviceFile.Name.Replace(' ', '_');
            _overlay.AppendLog("Opening telnet connection to " + jnior.IPAddress +":23\r\n");
            TelnetClient client = new TelnetClient(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            // Credentials are set in advance so a known login avoids the prompt. The handler below
            // covers the case where none are known.
            client.Credentials = jnior.Credentials;
            client.RequestCredentials += new JniorUpdateLibrary.Delegates.RequestCredentialsHandler(RequestCredentials);
            if (client.Connect(jnior, 23))
            {
                _overlay.AppendLog("Connected to " + jnior.IPAddress + ":23\r\n");
            }
            else
            {
                MessageBox.Show(this, "Unable to connect to " + jnior.IPAddress, "Unable to connect",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                CloseOverlay();
                return;
            }
            if (worker.CancellationPending)
            {
                CloseOverlay();
                return;
            }
            bool restarting = false;
            _overlay.AppendLog("Get the root file listing...\r\n");
            string retVal = client.SendCommand("ls");

            string[] lines = retVal.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            List<string> deviceList = new List<string>();
            foreach (string line in lines)
            {
                // This test accepts names that start with "device", which is broader than the
                // "devices" test used when opening a remote file.
                if (line.StartsWith("device") && line.EndsWith(".csv"))
                {
                    deviceList.Add(line);
                }
            }

            if (deviceList.Count > 0)
            {
                foreach (string file in deviceList)
                {
                    if (!file.Equals(devicesFile))
                    {
                        DialogResult userResult = DialogResult.None;
                        this.Invoke(new MethodInvoker(() =>
                        {
                            userResult = MessageBox.Show(this, "Would you like to delete " + file + "?\r\n\r\n" +
                            "Saying 'No' will abort the upload.  You can only have one valid device file on the JNIOR.", "Confirm delete",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        }));
                        // Any other device file kept by the user aborts the publish. Each deletion
                        // is asked for separately.
                        if (userResult == DialogResult.No)
                        {
                            CloseOverlay();
                            return;
                        }
                        if (userResult == DialogResult.Yes)
                        {
                            _overlay.AppendLog("Delete " + file);
                            client.SendCommand("rm " + file);
                        }
                    }
                }
            }
            if (worker.CancellationPending)
            {
                CloseOverlay();
                return;
            }

            #region upload files

            JniorUpdateLibrary.FTP.FtpFileInfo ffiDeviceFile = new JniorUpdateLibrary.FTP.FtpFileInfo();
            ffiDeviceFile.Name = deviceFile.Name.Replace(" ", "_");
            ffiDeviceFile.ParentDirectory = "/";
            _overlay.AppendLog("Uploading " + ffiDeviceFile.Name + "...\r\n");
            JniorUpdateLibrary.FTP.FtpUpload deviceFileUpload = new JniorUpdateLibrary.FTP.FtpUpload(jnior.IPAddress, ffiDeviceFile);
            deviceFileUpload.Credentials = jnior.Credentials;
            deviceFileUpload.ProgressChanged += new ProgressChangedEventHandler(deviceFileUpload_ProgressChanged);
            // The upload runs in the background. The log is read while it runs, and IsBusy is
            // polled below.
            deviceFileUpload.UploadFile(m_openFileName);


            // This snapshot is taken before the file can be ingested, so lastLine marks where new
            // log output starts.
            string catResult = client.SendCommand("cat cinema.log");
            DateTime lastTime = DateTime.MinValue;
            string lastLine = String.Empty;

            string[] cinemaLines = catResult.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            // Walks back from the newest line to the first one that starts with a date it can
            // parse, and keeps that line as the marker.
            for (int i = cinemaLines.Length - 1; i >= 0; i--)
            {
                try
                {
                    lastLine = cinemaLines[i];
                    // A line without ", " makes Substring throw, and the catch moves on to the
                    // line before it.
                    string dtStr = lastLine.Substring(0, lastLine.IndexOf(", "));
                    dtStr = Evraria.Utils.ReplaceTimezoneWithOffset(dtStr);
                    // Parsing with en-US keeps the result the same whatever culture the local
                    // machine uses.
                    lastTime = DateTime.Parse(dtStr, new System.Globalization.CultureInfo("en-US", false));
                    break;
                }
                catch (Exception) { }
            }


            // Waits in 100 ms steps. A cancel returns without closing the telnet client.
            while (deviceFileUpload.IsBusy)
            {
                if (worker.CancellationPending)
                {
                    CloseOverlay();
                    return;
                }
                System.Threading.Thread.Sleep(100);
            }


            _overlay.AppendLog(deviceFileUpload.FtpFileInfo.Name + " uploaded\r\n");
            #endregion


            // The ps output decides the path. If neither application name appears, the user is
            // told the file was not ingested. Otherwise the version and log watch follow.
            string telnetRetVal = client.SendCommand("ps");
            bool runsCinemaJnior = telnetRetVal.ToLower().Contains("cinema.jnior");
            bool runsCinemaJar = telnetRetVal.ToLower().Contains("cinema.jar");
            Version version = null;
            if (!(runsCinemaJnior || runsCinemaJar))
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    string output = Properties.Resources.FILE_NOT_INGESTED.Replace("FILE_TYPE", "Devices");
                    MessageBox.Show(this, output,
                        "File Available...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }));
            }
            else
            {
                // Reads a "key = value" reply and parses the part after " = ". Example: "... =
                // 2.10" gives version 2.10, which is below 2.11.
                string verStr = client.SendCommand("registry AppData/Cinema/Version");
                if (verStr.IndexOf("=") != -1)
                    version = new Version(verStr.Substring(verStr.IndexOf(" = ") + 3));
                // For the first application name, a version below 2.11 or an unknown version gets
                // a restart offer instead of the log watch.
                if (!runsCinemaJar && (version == null || version.CompareTo(new Version("2.11")) < 0))
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        string output = Properties.Resources.RESTART_CINEMA.Replace("FILE_TYPE", "Devices");
                        if (MessageBox.Show(this, output,
                            "Restart Application?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            CinemaTabs.RestartApp restart = new CinemaTabs.RestartApp();
                            restart.Status += new CinemaTabs.RestartApp.StatusHandler(_restart_Status);
                            restart.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_restart_RunWorkerCompleted);
                            restart.Restart(new string[] { "cinema.jnior", "automation.jnior" }, deviceFileUpload.IpAddress, deviceFileUpload.Credentials);
                            // Keeps the overlay open after this method ends.
                            // _restart_RunWorkerCompleted closes it.
                            restarting = true;
                        }
                        else
                        {
                            CloseOverlay();
                        }
                    }));
                }
                else
                {
                    // Switches the overlay bar to marquee, since the wait has no known length.
                    _overlay.SetProgressStyle(System.Windows.Forms.ProgressBarStyle.Marquee);

                    _overlay.AppendLog("Ingesting Device File...");


                    // The watch gives up after 60 seconds without new log output. New output
                    // resets that deadline, and each device-loading line adds 15 seconds more.
                    DateTime expire = DateTime.Now.AddSeconds(60);
                    Console.WriteLine("Expiration Time is now: " + expire.ToString());
                    bool loading = false;
                    bool devicesFileLoaded = false;
                    while (!devicesFileLoaded && !worker.CancellationPending)
                    {
                        
                        // On timeout, having seen loading lines gives a "not ready" notice. Having
                        // seen none gives a restart offer.
                        if (DateTime.Now > expire)
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                if (loading)
                                {
                                    string output = Properties.Resources.FILE_NOT_READY.Replace("FILE_TYPE", "Devices");
                                    MessageBox.Show(this, output,
                                        "Device File Loaded", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else
                                {
                                    string output = Properties.Resources.RESTART_CINEMA.Replace("FILE_TYPE", "Devices");
                                    if (MessageBox.Show(this, output,
                                        "Restart Application?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    {
                                        CinemaTabs.RestartApp restart = new CinemaTabs.RestartApp();
                                        restart.Status += new CinemaTabs.RestartApp.StatusHandler(_restart_Status);
                                        restart.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_restart_RunWorkerCompleted);
                                        restart.Restart(new string[] { "cinema.jnior", "automation.jnior" }, deviceFileUpload.IpAddress, deviceFileUpload.Credentials);
                                        restarting = true;
                                    }
                                    else
                                    {
                                        CloseOverlay();
                                    }
                                }
                            }));
                            break;
                        }
                        else
                        {
                            // The log is polled every two seconds.
                            System.Threading.Thread.Sleep(2000);
                        }

                        catResult = client.SendCommand("cat cinema.log");
                        // If the marker line is gone, the log has rolled over. The text after the
                        // marker in the backup log is put in front of the current log, so no new
                        // lines are skipped.
                        if (catResult.IndexOf(lastLine) == -1)
                        {
                            string temp;
                            if (runsCinemaJnior)
                            {
                                temp = client.SendCommand("cat cinema.log.bak");
                            }
                            else
                            {
                                // For the second application, the backup is the first entry that
                                // the listing of the logs folder returns.
                                string backupFileName = client.SendCommand("ls -l flash/logs/cinema*");
                                TelnetFileInfo[] tf = TelnetFileInfo.GetFileInfo(backupFileName);
                                temp = client.SendCommand("cat flash/logs/" + tf[0].Name);
                            }
                            temp = temp.Substring(temp.IndexOf(lastLine) + lastLine.Length);
                            catResult = temp + "\r\n" + catResult;
                        }
                        else
                        {
                            // Keeps only the text after the marker, which is the output added
                            // since the last poll.
                            catResult = catResult.Substring(catResult.IndexOf(lastLine) + lastLine.Length);
                        }
                      
                        if (!String.IsNullOrEmpty(catResult))
                        {
                            cinemaLines = catResult.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                            // Any new lines push the deadline back to 60 seconds from now.
                            if (cinemaLines.Length > 0)
                            {
                                expire = DateTime.Now.AddSeconds(60);
                            }
                            foreach (string line in cinemaLines)
                            {
                                // The marker must appear after the first character of the line, so
                                // a line that starts with it is ignored.
                                if (line.IndexOf("Loading Device") > 0)
                                {
                                    // Logs the text between the brackets when they are present.
                                    // Example: "..., [Loading Device proj1]" logs "Loading Device
                                    // proj1". Without '[' the text starts at the marker, and
                                    // without ']' it runs to the end of the line.
                                    int start = line.IndexOf('[') + 1;
                                    if (start == 0) start = line.IndexOf("Loading Device");
                                    int end = line.IndexOf(']');
                                    if (end == -1) end = line.Length;
                                    _overlay.AppendLog(line.Substring(start, (end - start)));
                                    loading = true;
                                    expire = expire.AddSeconds(15);
                                    Console.WriteLine("Expiration Time is now: " + expire.ToString());
                                }
                                // The success line ends the watch. The same line is not used as
                                // the next marker because of the break.
                                if (line.IndexOf("Devices File Loaded") > 0)
                                {
                                    _overlay.AppendLog("Devices File Loaded");
                                    this.Invoke(new MethodInvoker(() =>
                                    {
                                        string output = Properties.Resources.FILE_INGESTED.Replace("FILE_TYPE", "Devices");
                                        MessageBox.Show(this, output,
                                            "Device File Loaded", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }));

                                    devicesFileLoaded = true;
                                    break;
                                }

                                // Advances the marker, so the next poll starts after the last line
                                // already handled.
                                lastLine = line;
                            }
                        }
                    }
                }
            }

            // A restart in progress owns the overlay, so it is left open here.
            if (!restarting)
            {
                CloseOverlay();
            }
            client.Close();
        }

        private void deviceFileUpload_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            _overlay.SetPercentage(e.ProgressPercentage);
        }

        /// <summary>
        /// Shows any message that the restart job returned, then a notice, then closes the overlay
        /// and enables the control again.
        /// </summary>
        private void _restart_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string result = (string)e.Result;
            if (!String.IsNullOrEmpty(result))
            {
                MessageBox.Show(this, result);
            }
            MessageBox.Show("The Device file will be available shortly");
            CloseOverlay();

        }

        /// <summary>
        /// Status text can arrive after the overlay has closed, so it is dropped when _overlay is
        /// null.
        /// </summary>
        void _restart_Status(string text)
        {
            if (_overlay != null)
                _overlay.AppendLog(text);
        }

        /// <summary>
        /// Can be called from either thread. Invoke runs the close on the UI thread, so closing
        /// twice is harmless because the null check after the first close skips it.
        /// </summary>
        private void CloseOverlay()
        {
            this.Invoke(new MethodInvoker(() =>
                {
                    if (_overlay != null)
                    {
                        _overlay.Close();
                        _overlay = null;
                    }
                    this.Enabled = true;
                }));
        }

        #region dataGridView1 events
        /// <summary>
        /// Keeps each grid column as wide as its content whenever a cell changes.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            FormUtils.AutoSizeDataGridColumn((DataGridView)sender, e.ColumnIndex);
        }
        #endregion

        #region MenuItems
        private void openLocalFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenLicalFile();
        }

        private void openRemoteFIleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenRemoteFile();
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CloseFile();
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveAs();
        }

        private void publishToJniorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PublishToJnior();
        }

        /// <summary>
        /// The menu items copy the enabled state of the matching link labels each time the menu
        /// opens.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            openLocalFileToolStripMenuItem.Enabled = linkOpenLocalFile.Enabled;
            openRemoteFileToolStripMenuItem.Enabled = linkOpenRemoteFile.Enabled;
            closeToolStripMenuItem.Enabled  = linkClose.Enabled;
            saveAsToolStripMenuItem.Enabled = linkFileSaveAs.Enabled;
            publishToJniorToolStripMenuItem.Enabled = linkPublishToJnior.Enabled;
        }

        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddDevice();
        }

        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveDevice();
        }

        /// <summary>
        /// CheckOnClick has already toggled the item, so its Checked value is the new state. That
        /// state is saved under a per-user registry key, which is created if it is missing, and
        /// read back at load.
        /// </summary>
        private void spreadsheetViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            splitter1.Visible = spreadsheetViewToolStripMenuItem.Checked;
            dataGridView1.Visible = spreadsheetViewToolStripMenuItem.Checked;
            dataGridView1.SendToBack();
            Microsoft.Win32.RegistryKey spreadSheetKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool\\DeviceTab", true) ??
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool\\DeviceTab");
            if (spreadSheetKey != null)
                spreadSheetKey.SetValue("SpreadSheetView", spreadsheetViewToolStripMenuItem.Checked);
        }

        private void addDeviceTabToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Program.JNIOR_SUPPORT_MAIN.AddDeviceTab();
        }
        #endregion


        #endregion

        #region UI Properties
        /// <summary>
        /// Setting this also enables or disables Close and Publish, so a clean file cannot be
        /// closed or published from the links.
        /// </summary>
        public bool FileChanged
        {
            get
            {
                return _fileChanged;
            }
            set
            {
                _fileChanged = value;
                linkClose.Enabled = _fileChanged;
                linkPublishToJnior.Enabled = _fileChanged;
            }
        }

        /// <summary>
        /// The typed devices of the open file as "Name (TYPE)", spaces in the type as underscores, for the Macro tab.
        /// </summary>
        public string[] GetDeviceList()
        {
            // Example: a node named "Proj 1" with type "RAW ETHERNET" gives "Proj 1
            // (RAW_ETHERNET)". Nodes without a type are left out.
            List<string> devices = new List<string>();
            foreach (DeviceNode node in deviceModel.Nodes)
            {
                if (!String.IsNullOrEmpty(node.Type))
                    devices.Add(node.Text + " (" + node.Type.Replace(' ', '_') + ")");
            }
            return devices.ToArray();
        }
        #endregion

        #region private members

        /// <summary>
        /// The device nodes are top-level children of this model. The tree shows them and the model
        /// events drive the grid.
        /// </summary>
        TreeModel deviceModel = new TreeModel();

        /// <summary>
        /// The path that saves and publishes use. Null means the template or a new file is open.
        /// </summary>
        private string m_openFileName = null;
        /// <summary>
        /// Maps a grid row index to the DeviceNode on that row. Only rows below the "Device Name"
        /// header have entries.
        /// </summary>
        Hashtable deivceNodesByRow = new Hashtable();
        /// <summary>
        /// usedRows and usedCols mark the part of the grid that holds file content. SaveFile writes
        /// exactly that part.
        /// </summary>
        int usedRows = 0;
        int usedCols = 0;
        /// <summary>
        /// The grid row shaded for the current selection, so the next selection can clear it.
        /// </summary>
        int highlightedRow = 0;
        bool _fileChanged = false;

        #endregion


        /// <summary>
        /// Disposes the designer's component container along with the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Form Designer Code
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnAddDevice;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Panel panel1;
        private Aga.Controls.Tree.TreeColumn tcName;
        private Aga.Controls.Tree.TreeColumn tcType;
        private Aga.Controls.Tree.TreeColumn tcIpAddress;
        private Aga.Controls.Tree.TreeColumn tcPort;
        private Aga.Controls.Tree.NodeControls.NodeTextBox ntbName;
        private Aga.Controls.Tree.NodeControls.NodeComboBox nctbType;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.LinkLabel linkFileSaveAs;
        private System.Windows.Forms.LinkLabel linkOpenLocalFile;
        private System.Windows.Forms.LinkLabel linkOpenRemoteFile;
        private System.Windows.Forms.LinkLabel linkPublishToJnior;
        private System.Windows.Forms.Label lblWorkingFile;
        private System.Windows.Forms.LinkLabel linkClose;
        private Aga.Controls.Tree.TreeColumn tcBaud;
        private Aga.Controls.Tree.TreeColumn tcDataBits;
        private Aga.Controls.Tree.TreeColumn tcStopBits;
        private Aga.Controls.Tree.TreeColumn tcParity;
        private Aga.Controls.Tree.TreeColumn tcTerminationString;
        private Aga.Controls.Tree.NodeControls.NodeTextBox ntbIpAddress;
        private Aga.Controls.Tree.NodeControls.NodeComboBox ncbParity;
        private Aga.Controls.Tree.NodeControls.NodeTextBox ntbTerminationString;
        /// <summary>
        /// ntbPort and ncbPort both edit the Port property. Only one is attached to the port column
        /// at a time, and the type handlers swap them.
        /// </summary>
        private Aga.Controls.Tree.NodeControls.NodeTextBox ntbPort;
        private Aga.Controls.Tree.NodeControls.NodeComboBox ncbBaud;
        private Aga.Controls.Tree.NodeControls.NodeComboBox ncbDataBits;
        private Aga.Controls.Tree.NodeControls.NodeComboBox ncbStopBits;
        /// <summary>
        /// Starts detached, and is attached to the port column when a serial type is selected.
        /// </summary>
        private Aga.Controls.Tree.NodeControls.NodeComboBox ncbPort;
        private System.Windows.Forms.ListView listView1;
        private Aga.Controls.Tree.NodeControls.NodeComboBox ncbTerminationString;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem openLocalFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openRemoteFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem publishToJniorToolStripMenuItem;
        private Aga.Controls.Tree.TreeViewAdv tvaDevices;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem spreadsheetViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem addDeviceTabToolStripMenuItem;
        /// <summary>
        /// Builds the layout: link labels on top, the device tree with Add and Remove in the
        /// middle, and the hidden-by-default spreadsheet grid at the bottom. The name, type, IP
        /// address and termination columns have their own editors, while the port column gets one
        /// of two. The grid is edited only from code, and the termination text box starts with no
        /// column.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnAddDevice = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tvaDevices = new Aga.Controls.Tree.TreeViewAdv();
            this.tcName = new Aga.Controls.Tree.TreeColumn();
            this.tcType = new Aga.Controls.Tree.TreeColumn();
            this.tcIpAddress = new Aga.Controls.Tree.TreeColumn();
            this.tcPort = new Aga.Controls.Tree.TreeColumn();
            this.tcBaud = new Aga.Controls.Tree.TreeColumn();
            this.tcDataBits = new Aga.Controls.Tree.TreeColumn();
            this.tcParity = new Aga.Controls.Tree.TreeColumn();
            this.tcStopBits = new Aga.Controls.Tree.TreeColumn();
            this.tcTerminationString = new Aga.Controls.Tree.TreeColumn();
            this.ntbName = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.nctbType = new Aga.Controls.Tree.NodeControls.NodeComboBox();
            this.ntbIpAddress = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.ntbPort = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.ncbBaud = new Aga.Controls.Tree.NodeControls.NodeComboBox();
            this.ncbDataBits = new Aga.Controls.Tree.NodeControls.NodeComboBox();
            this.ncbParity = new Aga.Controls.Tree.NodeControls.NodeComboBox();
            this.ncbStopBits = new Aga.Controls.Tree.NodeControls.NodeComboBox();
            this.ntbTerminationString = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.ncbPort = new Aga.Controls.Tree.NodeControls.NodeComboBox();
            this.ncbTerminationString = new Aga.Controls.Tree.NodeControls.NodeComboBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.linkClose = new System.Windows.Forms.LinkLabel();
            this.lblWorkingFile = new System.Windows.Forms.Label();
            this.linkPublishToJnior = new System.Windows.Forms.LinkLabel();
            this.linkOpenRemoteFile = new System.Windows.Forms.LinkLabel();
            this.linkFileSaveAs = new System.Windows.Forms.LinkLabel();
            this.linkOpenLocalFile = new System.Windows.Forms.LinkLabel();
            this.listView1 = new System.Windows.Forms.ListView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openLocalFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openRemoteFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.publishToJniorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.spreadsheetViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.addDeviceTabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnAddDevice
            // 
            this.btnAddDevice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddDevice.Location = new System.Drawing.Point(3, 6);
            this.btnAddDevice.Name = "btnAddDevice";
            this.btnAddDevice.Size = new System.Drawing.Size(75, 23);
            this.btnAddDevice.TabIndex = 1;
            this.btnAddDevice.Text = "Add";
            this.btnAddDevice.UseVisualStyleBackColor = true;
            this.btnAddDevice.Click += new System.EventHandler(this.btnAddDevice_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRemove.Enabled = false;
            this.btnRemove.Location = new System.Drawing.Point(84, 6);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 3;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // splitter1
            // 
            this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 269);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(961, 3);
            this.splitter1.TabIndex = 5;
            this.splitter1.TabStop = false;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView1.Location = new System.Drawing.Point(0, 272);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 18;
            this.dataGridView1.Size = new System.Drawing.Size(961, 260);
            this.dataGridView1.TabIndex = 6;
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            // 
            // panel1
            // 
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this.tvaDevices);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 60);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(961, 209);
            this.panel1.TabIndex = 11;
            // 
            // tvaDevices
            // 
            this.tvaDevices.BackColor = System.Drawing.SystemColors.Window;
            this.tvaDevices.Columns.Add(this.tcName);
            this.tvaDevices.Columns.Add(this.tcType);
            this.tvaDevices.Columns.Add(this.tcIpAddress);
            this.tvaDevices.Columns.Add(this.tcPort);
            this.tvaDevices.Columns.Add(this.tcBaud);
            this.tvaDevices.Columns.Add(this.tcDataBits);
            this.tvaDevices.Columns.Add(this.tcParity);
            this.tvaDevices.Columns.Add(this.tcStopBits);
            this.tvaDevices.Columns.Add(this.tcTerminationString);
            this.tvaDevices.DefaultToolTipProvider = null;
            this.tvaDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvaDevices.DragDropMarkColor = System.Drawing.Color.Black;
            this.tvaDevices.FirstVisibleRow = 0;
            this.tvaDevices.LineColor = System.Drawing.SystemColors.ControlDark;
            this.tvaDevices.Location = new System.Drawing.Point(0, 0);
            this.tvaDevices.Model = null;
            this.tvaDevices.Name = "tvaDevices";
            this.tvaDevices.NodeControls.Add(this.ntbName);
            this.tvaDevices.NodeControls.Add(this.nctbType);
            this.tvaDevices.NodeControls.Add(this.ntbIpAddress);
            this.tvaDevices.NodeControls.Add(this.ntbPort);
            this.tvaDevices.NodeControls.Add(this.ncbBaud);
            this.tvaDevices.NodeControls.Add(this.ncbDataBits);
            this.tvaDevices.NodeControls.Add(this.ncbParity);
            this.tvaDevices.NodeControls.Add(this.ncbStopBits);
            this.tvaDevices.NodeControls.Add(this.ntbTerminationString);
            this.tvaDevices.NodeControls.Add(this.ncbPort);
            this.tvaDevices.NodeControls.Add(this.ncbTerminationString);
            this.tvaDevices.SelectedNode = null;
            this.tvaDevices.ShowLines = false;
            this.tvaDevices.ShowPlusMinus = false;
            this.tvaDevices.Size = new System.Drawing.Size(961, 177);
            this.tvaDevices.TabIndex = 15;
            this.tvaDevices.Text = "tvaDevices";
            this.tvaDevices.UseColumns = true;
            this.tvaDevices.SelectionChanged += new System.EventHandler(this.tvaDevices_SelectionChanged);
            // 
            // tcName
            // 
            this.tcName.Header = "Device Name";
            this.tcName.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcName.TooltipText = null;
            this.tcName.Width = 150;
            // 
            // tcType
            // 
            this.tcType.Header = "Device Type";
            this.tcType.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcType.TooltipText = null;
            this.tcType.Width = 200;
            // 
            // tcIpAddress
            // 
            this.tcIpAddress.Header = "IP Address";
            this.tcIpAddress.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcIpAddress.TooltipText = null;
            this.tcIpAddress.Width = 100;
            // 
            // tcPort
            // 
            this.tcPort.Header = "Port";
            this.tcPort.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcPort.TooltipText = null;
            this.tcPort.Width = 75;
            // 
            // tcBaud
            // 
            this.tcBaud.Header = "Baud";
            this.tcBaud.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcBaud.TooltipText = null;
            this.tcBaud.Width = 75;
            // 
            // tcDataBits
            // 
            this.tcDataBits.Header = "Data Bits";
            this.tcDataBits.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcDataBits.TooltipText = null;
            this.tcDataBits.Width = 75;
            // 
            // tcParity
            // 
            this.tcParity.Header = "Parity";
            this.tcParity.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcParity.TooltipText = null;
            this.tcParity.Width = 75;
            // 
            // tcStopBits
            // 
            this.tcStopBits.Header = "Stop Bits";
            this.tcStopBits.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcStopBits.TooltipText = null;
            this.tcStopBits.Width = 75;
            // 
            // tcTerminationString
            // 
            this.tcTerminationString.Header = "Termination String";
            this.tcTerminationString.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcTerminationString.TooltipText = null;
            this.tcTerminationString.Width = 100;
            // 
            // ntbName
            // 
            this.ntbName.DataPropertyName = "Text";
            this.ntbName.EditEnabled = true;
            this.ntbName.EditOnClick = true;
            this.ntbName.IncrementalSearchEnabled = true;
            this.ntbName.LeftMargin = 3;
            this.ntbName.ParentColumn = this.tcName;
            // 
            // nctbType
            // 
            this.nctbType.DataPropertyName = "Type";
            this.nctbType.DropDownItems.Add("BARCO");
            this.nctbType.DropDownItems.Add("CHRISTIE");
            this.nctbType.DropDownItems.Add("NEC");
            this.nctbType.DropDownItems.Add("NEC VT700 SERIAL");
            this.nctbType.DropDownItems.Add("RAW ETHERNET");
            this.nctbType.DropDownItems.Add("RAW SERIAL");
            this.nctbType.EditEnabled = true;
            this.nctbType.IncrementalSearchEnabled = true;
            this.nctbType.LeftMargin = 3;
            this.nctbType.ParentColumn = this.tcType;
            this.nctbType.VirtualMode = true;
            // 
            // ntbIpAddress
            // 
            this.ntbIpAddress.DataPropertyName = "IPAddress";
            this.ntbIpAddress.EditEnabled = true;
            this.ntbIpAddress.EditOnClick = true;
            this.ntbIpAddress.IncrementalSearchEnabled = true;
            this.ntbIpAddress.LeftMargin = 3;
            this.ntbIpAddress.ParentColumn = this.tcIpAddress;
            // 
            // ntbPort
            // 
            this.ntbPort.DataPropertyName = "Port";
            this.ntbPort.EditEnabled = true;
            this.ntbPort.EditOnClick = true;
            this.ntbPort.IncrementalSearchEnabled = true;
            this.ntbPort.LeftMargin = 3;
            this.ntbPort.ParentColumn = this.tcPort;
            this.ntbPort.VirtualMode = true;
            // 
            // ncbBaud
            // 
            this.ncbBaud.DataPropertyName = "Baud";
            this.ncbBaud.DropDownItems.Add("110");
            this.ncbBaud.DropDownItems.Add("300");
            this.ncbBaud.DropDownItems.Add("1200");
            this.ncbBaud.DropDownItems.Add("2400");
            this.ncbBaud.DropDownItems.Add("4800");
            this.ncbBaud.DropDownItems.Add("9600");
            this.ncbBaud.DropDownItems.Add("19200");
            this.ncbBaud.DropDownItems.Add("38400");
            this.ncbBaud.DropDownItems.Add("57600");
            this.ncbBaud.DropDownItems.Add("115200");
            this.ncbBaud.EditEnabled = true;
            this.ncbBaud.IncrementalSearchEnabled = true;
            this.ncbBaud.LeftMargin = 3;
            this.ncbBaud.ParentColumn = this.tcBaud;
            // 
            // ncbDataBits
            // 
            this.ncbDataBits.DataPropertyName = "DataBits";
            this.ncbDataBits.DropDownItems.Add("7");
            this.ncbDataBits.DropDownItems.Add("8");
            this.ncbDataBits.EditEnabled = true;
            this.ncbDataBits.EditOnClick = true;
            this.ncbDataBits.IncrementalSearchEnabled = true;
            this.ncbDataBits.LeftMargin = 3;
            this.ncbDataBits.ParentColumn = this.tcDataBits;
            // 
            // ncbParity
            // 
            this.ncbParity.DataPropertyName = "Parity";
            this.ncbParity.DropDownItems.Add("Even");
            this.ncbParity.DropDownItems.Add("Odd");
            this.ncbParity.DropDownItems.Add("None");
            this.ncbParity.EditEnabled = true;
            this.ncbParity.EditOnClick = true;
            this.ncbParity.IncrementalSearchEnabled = true;
            this.ncbParity.LeftMargin = 3;
            this.ncbParity.ParentColumn = this.tcParity;
            // 
            // ncbStopBits
            // 
            this.ncbStopBits.DataPropertyName = "StopBits";
            this.ncbStopBits.DropDownItems.Add("1");
            this.ncbStopBits.DropDownItems.Add("1.5");
            this.ncbStopBits.DropDownItems.Add("2");
            this.ncbStopBits.EditEnabled = true;
            this.ncbStopBits.EditOnClick = true;
            this.ncbStopBits.IncrementalSearchEnabled = true;
            this.ncbStopBits.LeftMargin = 3;
            this.ncbStopBits.ParentColumn = this.tcStopBits;
            // 
            // ntbTerminationString
            // 
            this.ntbTerminationString.EditEnabled = true;
            this.ntbTerminationString.EditOnClick = true;
            this.ntbTerminationString.IncrementalSearchEnabled = true;
            this.ntbTerminationString.LeftMargin = 3;
            this.ntbTerminationString.ParentColumn = null;
            // 
            // ncbPort
            // 
            this.ncbPort.DataPropertyName = "Port";
            this.ncbPort.DropDownItems.Add("AUX");
            this.ncbPort.DropDownItems.Add("RS232");
            this.ncbPort.EditEnabled = true;
            this.ncbPort.IncrementalSearchEnabled = true;
            this.ncbPort.LeftMargin = 3;
            this.ncbPort.ParentColumn = null;
            // 
            // ncbTerminationString
            // 
            this.ncbTerminationString.DataPropertyName = "TerminationString";
            this.ncbTerminationString.DropDownItems.Add("None");
            this.ncbTerminationString.DropDownItems.Add("\\r");
            this.ncbTerminationString.DropDownItems.Add("\\n");
            this.ncbTerminationString.DropDownItems.Add("\\r\\n");
            this.ncbTerminationString.DropDownItems.Add("Other");
            this.ncbTerminationString.EditEnabled = true;
            this.ncbTerminationString.EditOnClick = true;
            this.ncbTerminationString.IncrementalSearchEnabled = true;
            this.ncbTerminationString.LeftMargin = 3;
            this.ncbTerminationString.ParentColumn = this.tcTerminationString;
            this.ncbTerminationString.VirtualMode = true;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.btnAddDevice);
            this.panel3.Controls.Add(this.btnRemove);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 177);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(961, 32);
            this.panel3.TabIndex = 4;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.linkClose);
            this.panel2.Controls.Add(this.lblWorkingFile);
            this.panel2.Controls.Add(this.linkPublishToJnior);
            this.panel2.Controls.Add(this.linkOpenRemoteFile);
            this.panel2.Controls.Add(this.linkFileSaveAs);
            this.panel2.Controls.Add(this.linkOpenLocalFile);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(961, 60);
            this.panel2.TabIndex = 12;
            // 
            // linkClose
            // 
            this.linkClose.AutoSize = true;
            this.linkClose.Enabled = false;
            this.linkClose.Location = new System.Drawing.Point(188, 10);
            this.linkClose.Name = "linkClose";
            this.linkClose.Size = new System.Drawing.Size(33, 13);
            this.linkClose.TabIndex = 13;
            this.linkClose.TabStop = true;
            this.linkClose.Text = "Close";
            this.linkClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkClose_LinkClicked);
            // 
            // lblWorkingFile
            // 
            this.lblWorkingFile.AutoSize = true;
            this.lblWorkingFile.Location = new System.Drawing.Point(3, 35);
            this.lblWorkingFile.Name = "lblWorkingFile";
            this.lblWorkingFile.Size = new System.Drawing.Size(134, 13);
            this.lblWorkingFile.TabIndex = 4;
            this.lblWorkingFile.Text = "Working File : < New File >";
            // 
            // linkPublishToJnior
            // 
            this.linkPublishToJnior.AutoSize = true;
            this.linkPublishToJnior.Enabled = false;
            this.linkPublishToJnior.Location = new System.Drawing.Point(280, 10);
            this.linkPublishToJnior.Name = "linkPublishToJnior";
            this.linkPublishToJnior.Size = new System.Drawing.Size(88, 13);
            this.linkPublishToJnior.TabIndex = 3;
            this.linkPublishToJnior.TabStop = true;
            this.linkPublishToJnior.Text = "Publish to JNIOR";
            this.linkPublishToJnior.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkPublishtoJnior_LinkClicked);
            // 
            // linkOpenRemoteFile
            // 
            this.linkOpenRemoteFile.AutoSize = true;
            this.linkOpenRemoteFile.Location = new System.Drawing.Point(90, 10);
            this.linkOpenRemoteFile.Name = "linkOpenRemoteFile";
            this.linkOpenRemoteFile.Size = new System.Drawing.Size(92, 13);
            this.linkOpenRemoteFile.TabIndex = 2;
            this.linkOpenRemoteFile.TabStop = true;
            this.linkOpenRemoteFile.Text = "Open Remote File";
            this.linkOpenRemoteFile.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkOpenRemoteFile_LinkClicked);
            // 
            // linkFileSaveAs
            // 
            this.linkFileSaveAs.AutoSize = true;
            this.linkFileSaveAs.Location = new System.Drawing.Point(227, 10);
            this.linkFileSaveAs.Name = "linkFileSaveAs";
            this.linkFileSaveAs.Size = new System.Drawing.Size(47, 13);
            this.linkFileSaveAs.TabIndex = 1;
            this.linkFileSaveAs.TabStop = true;
            this.linkFileSaveAs.Text = "Save As";
            this.linkFileSaveAs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkFileSaveAs_LinkClicked);
            // 
            // linkOpenLocalFile
            // 
            this.linkOpenLocalFile.AutoSize = true;
            this.linkOpenLocalFile.Location = new System.Drawing.Point(3, 10);
            this.linkOpenLocalFile.Name = "linkOpenLocalFile";
            this.linkOpenLocalFile.Size = new System.Drawing.Size(81, 13);
            this.linkOpenLocalFile.TabIndex = 0;
            this.linkOpenLocalFile.TabStop = true;
            this.linkOpenLocalFile.Text = "Open Local File";
            this.linkOpenLocalFile.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkOpenLocalFile_LinkClicked);
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(0, 532);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(961, 21);
            this.listView1.TabIndex = 13;
            this.listView1.UseCompatibleStateImageBehavior = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openLocalFileToolStripMenuItem,
            this.openRemoteFileToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.toolStripMenuItem1,
            this.publishToJniorToolStripMenuItem,
            this.toolStripMenuItem2,
            this.addToolStripMenuItem,
            this.removeToolStripMenuItem,
            this.toolStripMenuItem3,
            this.spreadsheetViewToolStripMenuItem,
            this.toolStripMenuItem4,
            this.addDeviceTabToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(185, 248);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // openLocalFileToolStripMenuItem
            // 
            this.openLocalFileToolStripMenuItem.Name = "openLocalFileToolStripMenuItem";
            this.openLocalFileToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.openLocalFileToolStripMenuItem.Text = "Open Local File";
            this.openLocalFileToolStripMenuItem.Click += new System.EventHandler(this.openLocalFileToolStripMenuItem_Click);
            // 
            // openRemoteFileToolStripMenuItem
            // 
            this.openRemoteFileToolStripMenuItem.Name = "openRemoteFileToolStripMenuItem";
            this.openRemoteFileToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.openRemoteFileToolStripMenuItem.Text = "Open Remote FIle";
            this.openRemoteFileToolStripMenuItem.Click += new System.EventHandler(this.openRemoteFIleToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.saveAsToolStripMenuItem.Text = "Save As";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(177, 6);
            // 
            // publishToJniorToolStripMenuItem
            // 
            this.publishToJniorToolStripMenuItem.Name = "publishToJniorToolStripMenuItem";
            this.publishToJniorToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.publishToJniorToolStripMenuItem.Text = "Publish to Jnior";
            this.publishToJniorToolStripMenuItem.Click += new System.EventHandler(this.publishToJniorToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(177, 6);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.addToolStripMenuItem.Text = "Add";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addToolStripMenuItem_Click);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Enabled = false;
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(177, 6);
            // 
            // spreadsheetViewToolStripMenuItem
            // 
            this.spreadsheetViewToolStripMenuItem.Checked = true;
            this.spreadsheetViewToolStripMenuItem.CheckOnClick = true;
            this.spreadsheetViewToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.spreadsheetViewToolStripMenuItem.Name = "spreadsheetViewToolStripMenuItem";
            this.spreadsheetViewToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.spreadsheetViewToolStripMenuItem.Text = "Spreadsheet View";
            this.spreadsheetViewToolStripMenuItem.Click += new System.EventHandler(this.spreadsheetViewToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(177, 6);
            // 
            // addDeviceTabToolStripMenuItem
            // 
            this.addDeviceTabToolStripMenuItem.Name = "addDeviceTabToolStripMenuItem";
            this.addDeviceTabToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.addDeviceTabToolStripMenuItem.Text = "Add New Device Tab";
            this.addDeviceTabToolStripMenuItem.Click += new System.EventHandler(this.addDeviceTabToolStripMenuItem_Click);
            // 
            // DeviceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.listView1);
            this.Name = "DeviceControl";
            this.Size = new System.Drawing.Size(961, 553);
            this.Load += new System.EventHandler(this.DeviceControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
