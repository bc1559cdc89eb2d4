/*
 * Edits a macro CSV as two linked tree models, one of actions and one of macros with their timed
 * steps, and mirrors both into a grid that Save writes out row by row. Each model edit raises a
 * change handler that marks the file changed and rebuilds the grid. Batches of edits go through
 * Change, which silences those handlers and rebuilds once at the end. A file comes from the
 * embedded template, a local path, or a download from a device over telnet and FTP. Publishing
 * saves the file, removes other macro files on the device, uploads this one, and then reads the
 * device's process list and version to decide whether to offer a restart. Device work runs on a
 * background worker, and its prompts are marshalled back to the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using Common;
using Evraria;
using JniorUpdateLibrary;
using JniorSupportTool.Properties;

namespace JniorSupportTool
{
    /// <summary>
    /// The Macro tab: the editor of the Cinema application's macro*.csv. The first rows hold one action per column
    /// (ActionNode: the device as "Name (TYPE)", its action and data); each row below is a macro (MacroNode) whose cells
    /// give the time (mm:ss) at which it runs the action of that column (MacroActionNode).
    /// </summary>
    public class MacroControl : UserControlWithMainMenu
    {
        /// <summary>
        /// These labels fill column 0 of grid rows 0 to 2, and ReadStream uses them to recognise
        /// the three header rows of a file.
        /// </summary>
        public const string MACRO_NAME = "Macro Name", ACTION = "Action", DATA = "Data";
        /// <summary>
        /// Macro rows start just below the three header rows, so the first macro sits at grid row
        /// 3.
        /// </summary>
        const int FIRST_MACRO_ROW = 3;

        /// <summary>
        /// Set only while RunOnJnior's work is running. Connect and the work methods write progress
        /// to it from the worker thread, so they must not run outside RunOnJnior.
        /// </summary>
        LogOverlayForm _overlay = null;

        public MacroControl()
        {
            InitializeComponent();
        }

        public override ContextMenuStrip GetMenuStrip() { return contextMenuStrip1; }

        /// <summary>
        /// The models are wrapped in sorted views before the change handlers are hooked, and the
        /// template is loaded after them. LoadStream batches the load through Change, so the grid
        /// is built once and the file then counts as unchanged.
        /// </summary>
        private void MacroControl_Load(object sender, EventArgs e)
        {
            tvaActions.Model = new SortedTreeModel(actionModel) { Comparer = new ActionCompare() };
            sortedMacros = new SortedTreeModel(macroModel) { Comparer = new MacroActionCompare() };
            tvaMacros.Model = sortedMacros;
            actionModel.NodesChanged += actionModel_Changed;
            actionModel.NodesInserted += actionModel_Changed;
            actionModel.NodesRemoved += actionModel_Changed;
            macroModel.NodesChanged += macroModel_Changed;
            macroModel.NodesInserted += macroModel_Changed;
            macroModel.NodesRemoved += macroModel_Changed;
            LoadTemplateFile();

            bool spreadsheetView = false;
            // A missing key or an unparsable value leaves the spreadsheet hidden. SetValue stores
            // the bool as text, which bool.TryParse reads back.
            Microsoft.Win32.RegistryKey spreadSheetKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool\\MacroTab");
            if (spreadSheetKey != null)
                bool.TryParse(Convert.ToString(spreadSheetKey.GetValue("SpreadSheetView")), out spreadsheetView);
            spreadsheetViewToolStripMenuItem.Checked = spreadsheetView;
            ShowSpreadsheet(spreadsheetView);
        }

        /// <summary>
        /// Replaces the whole model with the embedded template. It is used at startup and by
        /// CloseFile.
        /// </summary>
        private void LoadTemplateFile()
        {
            using (StringReader reader = new StringReader(Resources.template_macro))
                LoadStream(reader);
        }

        #region Model
        /// <summary>
        /// Returns a sorted snapshot, so callers can change the nodes' columns or detach nodes
        /// while looping without disturbing the enumeration.
        /// </summary>
        private ActionNode[] GetActions()
        {
            List<ActionNode> actions = new List<ActionNode>();
            foreach (ActionNode node in actionModel.Nodes)
                actions.Add(node);
            actions.Sort(new ActionCompare().Compare);
            return actions.ToArray();
        }

        /// <summary>
        /// Returns a sorted snapshot of the macros. RemoveAction and RemoveMacro rely on it being a
        /// copy while they renumber or detach nodes.
        /// </summary>
        private MacroNode[] GetMacros()
        {
            List<MacroNode> macros = new List<MacroNode>();
            foreach (MacroNode node in macroModel.Nodes)
                macros.Add(node);
            macros.Sort(new MacroActionCompare().Compare);
            return macros.ToArray();
        }

        /// <summary>
        /// Always appends a suffix, even when the bare name is free, and takes the lowest number
        /// not already used. With New_Action_1 and New_Action_2 present it returns New_Action_3. If
        /// only New_Action_2 exists it returns New_Action_1.
        /// </summary>
        private string GetNextValidName(string name, TreeModel model)
        {
            List<string> names = new List<string>();
            foreach (Node node in model.Nodes)
                names.Add(node.Text);
            int num = 1;
            while (names.Contains(name + "_" + num))
                num++;
            return name + "_" + num;
        }

        /// <summary>
        /// Sets an action's device from "Name (TYPE)"; a device without a type (the JNIOR's own, like "ROUT 1") is its own type.
        /// </summary>
        private void SetDevice(ActionNode node, string device)
        {
            // For "Name (TYPE)", index is greater than 0, so Device becomes "Name" and DeviceType
            // is left as it was. For "ROUT 1", index is -1, so Device and DeviceType both become
            // "ROUT 1". A leading " (" gives index 0, which is also treated as having no type.
            node.Text = device;
            int index = device.IndexOf(" (");
            if (index <= 0)
                node.DeviceType = device;
            node.Device = index > 0 ? device.Substring(0, index) : device;
        }

        /// <summary>
        /// Col is the action's grid column, from 1 upwards, because column 0 holds the row labels.
        /// Callers pass the next free column so that columns stay contiguous.
        /// </summary>
        private ActionNode AddAction(string device, int col)
        {
            ActionNode node = new ActionNode(null);
            SetDevice(node, device);
            node.Col = col;
            actionModel.Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Row is the grid row. Callers pass the number of macros plus FIRST_MACRO_ROW, so rows
        /// stay contiguous from 3.
        /// </summary>
        private MacroNode AddMacro(string name, int row)
        {
            MacroNode node = new MacroNode(name);
            node.Row = row;
            macroModel.Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// An unparsable time is kept with TimingError set and TotalSeconds at 0, so it is drawn
        /// red instead of being dropped. The step is recorded both in the macro's column map, which
        /// UpdateGrid and RemoveAction use, and as a child node.
        /// </summary>
        private MacroActionNode AddMacroAction(MacroNode macro, ActionNode action, string timing)
        {
            MacroActionNode node = new MacroActionNode();
            node.ActionNode = action;
            double seconds;
            node.TimingError = !TryParseTiming(timing, out seconds);
            node.TotalSeconds = seconds;
            macro.MacroActionNodesByCol[action.Col] = node;
            macro.Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Reads a time as mm:ss (or seconds alone).
        /// </summary>
        private static bool TryParseTiming(string timing, out double seconds)
        {
            // A null input becomes "". An empty string then fails int.TryParse, so it is invalid.
            string[] parts = (timing ?? "").Trim().Split(':');
            int min = 0, sec = 0;
            // "01:30" gives min 1 and sec 30, so 90 seconds. "45" has one part, so the minutes
            // parse is skipped and the result is 45. "1:2:3" has three parts and "-1:00" has a
            // negative part, so both are invalid and give 0. Seconds are not capped: "0:75" gives
            // 75.
            bool valid = parts.Length <= 2 && (parts.Length == 1 || int.TryParse(parts[0], out min))
                && int.TryParse(parts[parts.Length - 1], out sec) && min >= 0 && sec >= 0;
            seconds = valid ? min * 60 + sec : 0;
            return valid;
        }

        /// <summary>
        /// Makes several changes to the model, then updates the spreadsheet once.
        /// </summary>
        private void Change(MethodInvoker change)
        {
            // The flag makes both model change handlers return at once, so each node edit inside
            // change skips the full grid rebuild.
            _changing = true;
            try
            {
                change();
            }
            finally
            {
                // Resetting in finally keeps the handlers from staying silenced after an
                // exception. In that case the closing rebuild below is skipped, because the
                // exception propagates first.
                _changing = false;
            }
            // One rebuild after the batch. It also marks the file changed, so LoadStream must
            // clear FileChanged after calling Change.
            actionModel_Changed(null, null);
        }

        /// <summary>
        /// The macro tree is redrawn as well, because its step rows refer to action nodes through
        /// MacroActionNode.ActionNode and can show action data.
        /// </summary>
        void actionModel_Changed(object sender, TreeModelEventArgs e)
        {
            if (_changing)
                return;
            FileChanged = true;
            UpdateGrid();
            tvaMacros.Invalidate();
        }

        void macroModel_Changed(object sender, TreeModelEventArgs e)
        {
            if (_changing)
                return;
            FileChanged = true;
            UpdateGrid();
        }

        /// <summary>
        /// Writes the model into the spreadsheet, which is what Save writes out.
        /// </summary>
        private void UpdateGrid()
        {
            // The grid needs one column per action plus the label column, and one row per macro
            // plus the three header rows. With 3 actions and 2 macros that is 4 columns and 5
            // rows. Each action Col must lie in 1 to the action count and each macro Row in 3 to
            // the macro count plus 2; the add, remove and load paths keep to this.
            ActionNode[] actions = GetActions();
            MacroNode[] macros = GetMacros();
            usedCols = actions.Length + 1;
            usedRows = macros.Length + FIRST_MACRO_ROW;
            // Dropping to zero rows first clears every old cell, so values from a larger earlier
            // model do not survive the resize.
            dataGridView1.RowCount = 0;
            dataGridView1.ColumnCount = usedCols;
            dataGridView1.RowCount = usedRows;
            foreach (DataGridViewColumn column in dataGridView1.Columns)
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1[0, 0].Value = MACRO_NAME;
            dataGridView1[0, 1].Value = ACTION;
            dataGridView1[0, 2].Value = DATA;
            foreach (ActionNode action in actions)
            {
                dataGridView1[action.Col, 0].Value = action.Text;
                dataGridView1[action.Col, 1].Value = action.Action;
                dataGridView1[action.Col, 2].Value = action.Data;
            }
            foreach (MacroNode macro in macros)
            {
                dataGridView1[0, macro.Row].Value = macro.Text;
                // Only columns that hold a step get a value. Other cells stay empty and are saved
                // as blank fields.
                foreach (DictionaryEntry entry in macro.MacroActionNodesByCol)
                    dataGridView1[(int)entry.Key, macro.Row].Value = ((MacroActionNode)entry.Value).Timing;
            }
            for (int col = 0; col < usedCols; col++)
                FormUtils.AutoSizeDataGridColumn(dataGridView1, col);
        }
        #endregion

        #region Add and Remove
        private void AddAction()
        {
            // The new action takes the column after the last one, so existing columns are
            // unchanged.
            ActionNode node = AddAction(GetNextValidName("New_Action", actionModel), GetActions().Length + 1);
            tvaActions.SelectedNode = tvaActions.FindNodeByTag(node);
        }

        private void RemoveAction()
        {
            if (tvaActions.SelectedNode == null)
                return;
            ActionNode action = (ActionNode)tvaActions.SelectedNode.Tag;
            if (MessageBox.Show(this, "Are you sure you want to remove the selected Action from the file and its macros?", "Confirm",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // The removal runs as one batch, so the grid is rebuilt once after the columns have
            // been renumbered and the nodes detached.
            Change(() => RemoveAction(action));
        }

        /// <summary>
        /// Step nodes in the removed column are collected, and every map key above that column
        /// moves down by one. With the action at column 2 and a macro holding steps at 1, 2 and 4,
        /// the step at 2 is removed, 1 stays and 4 becomes 3.
        /// </summary>
        private void RemoveAction(ActionNode action)
        {
            List<Node> removed = new List<Node>();
            foreach (MacroNode macro in GetMacros())
            {
                if (macro.MacroActionNodesByCol.ContainsKey(action.Col))
                    removed.Add((Node)macro.MacroActionNodesByCol[action.Col]);
                // The map is copied before it is cleared and refilled, because a Hashtable cannot
                // change while it is being enumerated.
                Hashtable steps = (Hashtable)macro.MacroActionNodesByCol.Clone();
                macro.MacroActionNodesByCol.Clear();
                foreach (DictionaryEntry entry in steps)
                {
                    if ((int)entry.Key != action.Col)
                        macro.MacroActionNodesByCol[(int)entry.Key > action.Col ? (int)entry.Key - 1 : (int)entry.Key] = entry.Value;
                }
            }
            // Actions to the right are then shifted left, matching the renumbered map keys.
            foreach (ActionNode other in GetActions())
            {
                if (other.Col > action.Col)
                    other.ShiftColumnLeft();
            }
            // Nodes are detached only after all renumbering, so nothing reads a half-updated
            // model.
            removed.Add(action);
            foreach (Node node in removed)
                node.Parent = null;
        }

        private void AddMacro()
        {
            // The new macro takes the row after the last macro.
            MacroNode node = AddMacro(GetNextValidName("New_Macro", macroModel), GetMacros().Length + FIRST_MACRO_ROW);
            tvaMacros.SelectedNode = tvaMacros.FindNodeByTag(node);
        }

        /// <summary>
        /// When a step is selected, its parent macro is returned, so the macro buttons also work
        /// from a step row.
        /// </summary>
        private MacroNode SelectedMacro()
        {
            if (tvaMacros.SelectedNode == null)
                return null;
            Node node = (Node)tvaMacros.SelectedNode.Tag;
            return (node as MacroNode) ?? (node.Parent as MacroNode);
        }

        private void RemoveMacro()
        {
            MacroNode macro = SelectedMacro();
            if (macro == null || MessageBox.Show(this, "Are you sure you want to remove the macro " + macro.Text + "?", "Confirm",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // Macros below the removed one move up one row, so grid rows stay contiguous. For rows
            // 3, 4 and 5, removing 4 turns 5 into 4.
            Change(() =>
            {
                foreach (MacroNode other in GetMacros())
                {
                    if (other.Row > macro.Row)
                        other.Row--;
                }
                macro.Parent = null;
            });
        }

        /// <summary>
        /// Adds the action selected above to the selected macro, at 00:00.
        /// </summary>
        private void AddToMacro()
        {
            MacroNode macro = SelectedMacro();
            if (macro == null || tvaActions.SelectedNode == null)
            {
                MessageBox.Show(this, "Select a macro and the action to add to it.", "Add To Macro", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            ActionNode action = (ActionNode)tvaActions.SelectedNode.Tag;
            // The Hashtable indexer returns null for a missing key, so an existing step for this
            // column is reselected instead of a second one being added.
            MacroActionNode step = (MacroActionNode)macro.MacroActionNodesByCol[action.Col] ?? AddMacroAction(macro, action, "00:00");
            tvaMacros.FindNodeByTag(macro).Expand();
            tvaMacros.SelectedNode = tvaMacros.FindNodeByTag(step);
        }

        private void RemoveFromMacro()
        {
            // Acts only when a step row is selected. Macro rows and an empty selection are
            // ignored.
            MacroActionNode step = tvaMacros.SelectedNode == null ? null : tvaMacros.SelectedNode.Tag as MacroActionNode;
            if (step == null)
                return;
            ((MacroNode)step.Parent).MacroActionNodesByCol.Remove(step.ActionNode.Col);
            step.Parent = null;
        }
        #endregion

        #region Node controls
        /// <summary>
        /// The devices an action can use: the JNIOR's own and those of the files open on the Devices tabs.
        /// </summary>
        private List<string> GetDeviceList()
        {
            // Each tab page whose first control is a DeviceControl adds its device list. The known
            // device table then adds its internal devices. The result may contain the same name
            // more than once.
            List<string> devices = new List<string>();
            if (Program.JNIOR_SUPPORT_MAIN != null)
            {
                foreach (TabPage page in Program.JNIOR_SUPPORT_MAIN.GetTabControl().TabPages)
                {
                    if (page.Controls.Count > 0 && page.Controls[0] is DeviceControl)
                        devices.AddRange(((DeviceControl)page.Controls[0]).GetDeviceList());
                }
            }
            foreach (KeyValuePair<string, Devices.DEVICE_INFO> item in Devices.KnownDevices)
            {
                if (item.Value is Devices.INTERNAL_DEVICE_INFO)
                    devices.Add(item.Key);
            }
            return devices;
        }

        /// <summary>
        /// The drop-down is refilled each time it opens, so it reflects the device tabs open at
        /// that moment.
        /// </summary>
        void ncbDevice_EditorShowing(object sender, CancelEventArgs e)
        {
            ncbDevice.DropDownItems.Clear();
            foreach (string device in GetDeviceList())
                ncbDevice.DropDownItems.Add(device);
        }

        void ncbDevice_ValueNeeded(object sender, NodeControlValueEventArgs e)
        {
            e.Value = ((ActionNode)e.Node.Tag).Text;
        }

        /// <summary>
        /// A null value leaves the device unchanged.
        /// </summary>
        void ncbDevice_ValuePushed(object sender, NodeControlValueEventArgs e)
        {
            if (e.Value != null)
                SetDevice((ActionNode)e.Node.Tag, e.Value.ToString());
        }

        /// <summary>
        /// Lists the actions of the selected action's device type, without their "%" (data) marks and codes.
        /// </summary>
        void ncbAction_EditorShowing(object sender, CancelEventArgs e)
        {
            // Editing is cancelled when no action is selected or its device type is not in the
            // known device table, because there would be no command list to offer.
            ActionNode node = tvaActions.SelectedNode == null ? null : (ActionNode)tvaActions.SelectedNode.Tag;
            e.Cancel = node == null || node.DeviceType == null || !Devices.KnownDevices.ContainsKey(node.DeviceType);
            if (e.Cancel)
                return;
            ncbAction.DropDownItems.Clear();
            // Each ';'-separated entry keeps only its text before '=', with spaces and '%' trimmed
            // from both ends: " %Name% = code" becomes "Name".
            foreach (string command in Devices.KnownDevices[node.DeviceType].CommandList.Split(';'))
                ncbAction.DropDownItems.Add(command.Split('=')[0].Trim(new char[] { ' ', '%' }));
        }

        void ntbData_DrawText(object sender, DrawEventArgs e)
        {
            // The gray comes from ActionNode.DataColor. It is applied only to unselected rows, so
            // selected rows keep the selection's text colour.
            Color color = ((ActionNode)e.Node.Tag).DataColor;
            if (!e.Node.IsSelected && color == Color.Gray)
                e.TextColor = color;
        }

        /// <summary>
        /// Only macro rows can be renamed. Step rows share this column but cannot be edited here.
        /// </summary>
        void ntbMacroName_EditorShowing(object sender, CancelEventArgs e)
        {
            e.Cancel = tvaMacros.SelectedNode == null || !(tvaMacros.SelectedNode.Tag is MacroNode);
        }

        /// <summary>
        /// Only step rows have a time to edit.
        /// </summary>
        void ntbTiming_EditorShowing(object sender, CancelEventArgs e)
        {
            e.Cancel = tvaMacros.SelectedNode == null || !(tvaMacros.SelectedNode.Tag is MacroActionNode);
        }

        /// <summary>
        /// The time column has no data property, so values come from these virtual-mode handlers.
        /// Macro rows show nothing.
        /// </summary>
        void ntbTiming_ValueNeeded(object sender, NodeControlValueEventArgs e)
        {
            MacroActionNode step = e.Node.Tag as MacroActionNode;
            e.Value = step == null ? null : step.Timing;
        }

        /// <summary>
        /// Invalid input shows an error and leaves the step's old time and error flag as they were.
        /// </summary>
        void ntbTiming_ValuePushed(object sender, NodeControlValueEventArgs e)
        {
            MacroActionNode step = (MacroActionNode)e.Node.Tag;
            double seconds;
            if (!TryParseTiming(e.Value as string, out seconds))
            {
                MessageBox.Show(this, "Enter the time as minutes and seconds, mm:ss.", "Invalid Time", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            step.TimingError = false;
            step.TotalSeconds = seconds;
            // Assigning the comparer again makes the sorted view apply it anew, so the step can
            // move to its new place by time.
            sortedMacros.Comparer = sortedMacros.Comparer;
        }

        void ntbTiming_DrawText(object sender, DrawEventArgs e)
        {
            MacroActionNode step = e.Node.Tag as MacroActionNode;
            if (step != null && step.TimingError)
                e.TextColor = Color.Red;
        }

        /// <summary>
        /// Remove Macro is enabled for a macro or a step, because SelectedMacro maps a step to its
        /// macro. Remove From Macro is enabled only for a step.
        /// </summary>
        private void tvaMacros_SelectionChanged(object sender, EventArgs e)
        {
            btnRemoveMacro.Enabled = removeMacroToolStripMenuItem.Enabled = SelectedMacro() != null;
            btnRemoveFromMacro.Enabled = tvaMacros.SelectedNode != null && tvaMacros.SelectedNode.Tag is MacroActionNode;
        }

        private void tvaActions_SelectionChanged(object sender, EventArgs e)
        {
            btnRemoveAction.Enabled = removeActionToolStripMenuItem.Enabled = tvaActions.SelectedNode != null;
        }
        #endregion

        #region File IO
        delegate void LoadFileHandler(string filename);
        /// <summary>
        /// OpenRemoteFile calls this from a worker thread, so the call is re-issued on the UI
        /// thread before any control is touched.
        /// </summary>
        private void LoadFile(string filename)
        {
            if (InvokeRequired)
            {
                Invoke(new LoadFileHandler(LoadFile), filename);
                return;
            }
            try
            {
                // Load errors are shown and logged here and not rethrown, so a remote open still
                // counts as successful to RunOnJnior.
                using (StreamReader reader = new StreamReader(filename))
                    LoadStream(reader);
                m_openFileName = filename;
                lblWorkingFile.Text = "Working File : " + filename;
                // LoadStream has just cleared FileChanged, which disables Close and Publish, so
                // they are enabled again here for the opened file.
                linkClose.Enabled = linkFileSaveAs.Enabled = linkPublishToJnior.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Cannot open file", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                AppLog.Error(ex);
            }
        }

        /// <summary>
        /// Reads the actions from the rows that start with "Macro Name", "Action" and "Data", and a macro from each
        /// other row after them.
        /// </summary>
        private void LoadStream(TextReader reader)
        {
            // ReadStream runs as one batch so the grid is built once. FileChanged must be cleared
            // after Change, because Change marks the file changed.
            Change(() => ReadStream(reader));
            tvaMacros.ExpandAll();
            FileChanged = false;
        }

        /// <summary>
        /// Only rows after the Data row are read as macros, and rows with an empty first cell are
        /// skipped. Action Col is assigned from the count of actions read so far, not from the CSV
        /// column, so a blank header column is dropped and later actions move left. The dictionary
        /// still maps CSV columns to actions for the Action, Data and macro rows.
        /// </summary>
        private void ReadStream(TextReader reader)
        {
            actionModel.Nodes.Clear();
            macroModel.Nodes.Clear();
            Dictionary<int, ActionNode> actions = new Dictionary<int, ActionNode>();
            bool macroRows = false;
            int row = FIRST_MACRO_ROW;
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                // An empty line splits to a single "", so it matches no label and is skipped.
                string[] values = line.Split(',');
                if (values[0].Equals(MACRO_NAME))
                {
                    for (int col = 1; col < values.Length; col++)
                    {
                        if (values[col].Length > 0)
                            actions[col] = AddAction(values[col], actions.Count + 1);
                    }
                }
                else if (values[0].Equals(ACTION) || values[0].Equals(DATA))
                {
                    for (int col = 1; col < values.Length; col++)
                    {
                        if (!actions.ContainsKey(col) || values[col].Length == 0)
                            continue;
                        if (values[0].Equals(ACTION))
                            actions[col].Action = values[col];
                        else
                            actions[col].Data = values[col];
                    }
                    // Macro rows are accepted only once a Data row has been seen.
                    macroRows |= values[0].Equals(DATA);
                }
                else if (macroRows && values[0].Length > 0)
                {
                    MacroNode macro = AddMacro(values[0], row++);
                    for (int col = 1; col < values.Length; col++)
                    {
                        // Cells under a column with no action, and empty cells, are ignored.
                        // Unparsable times are kept and flagged by AddMacroAction.
                        if (actions.ContainsKey(col) && values[col].Length > 0)
                            AddMacroAction(macro, actions[col], values[col]);
                    }
                }
            }
        }

        void sfd_FileOk(object sender, CancelEventArgs e)
        {
            FileInfo fi = new FileInfo(((SaveFileDialog)sender).FileName);
            // Names must start with "macro" and end with ".csv". The test is case-sensitive, so
            // "Macro.csv" is rejected and the dialog stays open.
            if (fi.Name.StartsWith("template_") || !IsMacroFile(fi.Name))
            {
                MessageBox.Show(this, "The file name you specify must start with \"macro\" and end in \".csv\".\r\nPlease select a different file name.",
                    "Bad name specified", MessageBoxButtons.OK);
                e.Cancel = true;
            }
        }

        private static bool IsMacroFile(string name)
        {
            return name.StartsWith("macro") && name.EndsWith(".csv");
        }

        /// <summary>
        /// Without a macro*.csv name, the dialog asks for one. Spaces in the chosen file name
        /// become underscores. Returns false only when the dialog is cancelled.
        /// </summary>
        private bool SaveFile(string filename)
        {
            if (filename == null || !IsMacroFile(Path.GetFileName(filename)))
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.InitialDirectory = Constants.MACRO_FILES_FOLDER;
                sfd.AddExtension = true;
                sfd.DefaultExt = "csv";
                sfd.FileName = m_openFileName == null ? "macro_" : Path.GetFileName(m_openFileName);
                sfd.Filter = "CSV (*.csv) | macro*.csv";
                sfd.FileOk += new CancelEventHandler(sfd_FileOk);
                if (sfd.ShowDialog(this) != DialogResult.OK)
                    return false;
                filename = Path.Combine(Path.GetDirectoryName(sfd.FileName), Path.GetFileName(sfd.FileName).Replace(' ', '_'));
            }

            using (StreamWriter sw = new StreamWriter(filename))
            {
                // Writes the grid, not the models, so the result depends on UpdateGrid having run.
                // usedRows and usedCols bound the rows and columns written. Null cells are written
                // as empty fields.
                for (int row = 0; row < usedRows; row++)
                {
                    string[] values = new string[usedCols];
                    for (int col = 0; col < usedCols; col++)
                        values[col] = Convert.ToString(dataGridView1[col, row].Value);
                    sw.WriteLine(String.Join(",", values));
                }
            }
            lblWorkingFile.Text = "Working File : " + filename;
            m_openFileName = filename;
            // Clearing FileChanged disables Close and Publish, so they are enabled again just
            // after.
            FileChanged = false;
            linkClose.Enabled = linkPublishToJnior.Enabled = true;
            return true;
        }

        private void OpenLocalFile()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Open Macro File";
            ofd.InitialDirectory = Constants.MACRO_FILES_FOLDER;
            ofd.Filter = "CSV (*.csv) | macro*.csv|All Files(*.*) | *.*";
            if (ofd.ShowDialog(this) == DialogResult.OK)
                LoadFile(ofd.FileName);
        }

        /// <summary>
        /// Yes saves first and keeps the file if the save is cancelled. No discards the changes.
        /// Cancel does nothing. An unchanged file closes without asking.
        /// </summary>
        private void CloseFile()
        {
            DialogResult result = DialogResult.OK;
            if (FileChanged)
            {
                result = MessageBox.Show(this, "Would you like to Save Changes?", "Save Changes", MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Yes && !SaveFile(m_openFileName))
                    return;
            }
            if (result != DialogResult.Cancel)
            {
                // Reloading the template clears FileChanged, and the links are then disabled
                // because no file is open.
                LoadTemplateFile();
                m_openFileName = null;
                lblWorkingFile.Text = "Working File : < New File >";
                linkClose.Enabled = linkPublishToJnior.Enabled = false;
            }
        }
        #endregion

        #region JNIOR
        delegate void JniorWork(Evraria.JniorInfo jnior);

        /// <summary>
        /// Runs work for a JNIOR the user picks, on a worker thread, under a progress window.
        /// </summary>
        private void RunOnJnior(string text, JniorWork work)
        {
            JniorSelection frm = new JniorSelection();
            frm.MultiSelect = false;
            if (frm.ShowDialog(this) != DialogResult.OK || frm.SelectedJniors.Length == 0)
                return;
            Evraria.JniorInfo jnior = frm.SelectedJniors[0];

            _overlay = new LogOverlayForm();
            _overlay.SetParent(this);
            _overlay.Text = text;
            _overlay.Show(this);
            Enabled = false;
            BackgroundWorker worker = new BackgroundWorker();
            // Work runs off the UI thread, so it must use Ask or Invoke for any dialog and must
            // not touch controls directly.
            worker.DoWork += delegate { work(jnior); };
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                _overlay.Close();
                _overlay = null;
                Enabled = true;
                if (e.Error != null)
                {
                    AppLog.Error(e.Error);
                    MessageBox.Show(this, e.Error.Message, text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Shows the message box on the UI thread and blocks the calling worker until it is
        /// answered.
        /// </summary>
        private DialogResult Ask(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return (DialogResult)Invoke(new Func<DialogResult>(() => MessageBox.Show(this, text, caption, buttons, icon)));
        }

        /// <summary>
        /// Uses port 23 and asks for credentials through the login dialog when the client needs
        /// them. A failed connection throws, and RunOnJnior reports the error.
        /// </summary>
        private TelnetClient Connect(Evraria.JniorInfo jnior)
        {
            _overlay.AppendLog("Opening telnet connection to " + jnior.IPAddress + ":23");
            TelnetClient client = new TelnetClient(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            client.RequestCredentials += sender => LoginDialog.RequestCredentials(this, sender);
            if (!client.Connect(jnior, 23))
                throw new Exception("Unable to connect to " + jnior.IPAddress);
            _overlay.AppendLog("Connected to " + jnior.IPAddress + ":23");
            return client;
        }

        /// <summary>
        /// The macro files at the root of the JNIOR.
        /// </summary>
        public static List<string> ListMacroFiles(TelnetClient client)
        {
            List<string> files = new List<string>();
            foreach (string line in client.SendCommand("ls").Split(new string[] { "\r\n" }, StringSplitOptions.None))
            {
                if (IsMacroFile(line))
                    files.Add(line);
            }
            return files;
        }

        private void OpenRemoteFile(Evraria.JniorInfo jnior)
        {
            TelnetClient client = Connect(jnior);
            try
            {
                _overlay.AppendLog("Get the root file listing...");
                List<string> files = ListMacroFiles(client);
                // The prompt and the picker run on the UI thread. After any deletions the listing
                // is read again, so the count check below sees the current files.
                if (files.Count > 1 && Ask("There is more than one macro file on the JNIOR.\r\nWould you like to remove the extra file(s)?",
                    "Open Remote File", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    SelectItems frm = new SelectItems();
                    frm.SetItems(files.ToArray());
                    frm.Text = "Select the files to remove";
                    if ((DialogResult)Invoke(new Func<DialogResult>(() => frm.ShowDialog(this))) == DialogResult.OK)
                    {
                        foreach (string file in frm.SelectedItems)
                        {
                            _overlay.AppendLog("Delete " + file);
                            client.SendCommand("rm " + file);
                        }
                        files = ListMacroFiles(client);
                    }
                }
                // Exactly one macro file must remain. Zero, or several the user chose to keep,
                // abort with an exception.
                if (files.Count != 1)
                    throw new Exception(files.Count == 0 ? "There are no macro files on the JNIOR" : "There is more than one macro file on the JNIOR");

                _overlay.AppendLog("Downloading " + files[0] + "...");
                // The download goes into a folder named after the device address and today's date
                // in _yyMMdd form, under the macro files folder, which is created if needed.
                string filename = Path.Combine(Path.Combine(Constants.MACRO_FILES_FOLDER, jnior.IPAddress + DateTime.Now.ToString("_yyMMdd")), files[0]);
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                if (!new Evraria.Ftp.Ftp(jnior.IPAddress, jnior.Credentials).DownloadFile(files[0], filename))
                    throw new Exception("Unable to download " + files[0]);
                _overlay.AppendLog(files[0] + " downloaded");
                // Called from the worker thread, so LoadFile re-invokes itself on the UI thread.
                LoadFile(filename);
            }
            finally
            {
                client.Close();
            }
        }

        private void PublishToJnior()
        {
            // The upload reads the saved file, so unsaved edits or an unnamed file must be saved
            // first. Declining, or cancelling the save dialog, stops the publish.
            if (FileChanged || m_openFileName == null)
            {
                if (MessageBox.Show(this, "You must save your changes before the file can be uploaded to the JNIOR?", "Save Changes",
                    MessageBoxButtons.YesNo) != DialogResult.Yes || !SaveFile(m_openFileName))
                    return;
            }
            RunOnJnior("Publishing Macro File...", PublishToJnior);
        }

        /// <summary>
        /// Uploads the file in place of the other macro files, then tells whether the Cinema application will load it,
        /// offering to restart an application older than 2.11.
        /// </summary>
        private void PublishToJnior(Evraria.JniorInfo jnior)
        {
            string name = Path.GetFileName(m_openFileName);
            TelnetClient client = Connect(jnior);
            try
            {
                foreach (string file in ListMacroFiles(client))
                {
                    if (file.Equals(name))
                        continue;
                    if (Ask("Would you like to delete " + file + "?\r\n\r\nSaying 'No' will abort the upload.  You can only have one valid macro file on the JNIOR.",
                        "Confirm delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return;
                    _overlay.AppendLog("Delete " + file);
                    client.SendCommand("rm " + file);
                }

                _overlay.AppendLog("Uploading " + name + "...");
                if (!new Evraria.Ftp.Ftp(jnior.IPAddress, jnior.Credentials).UploadFile(name, m_openFileName))
                    throw new Exception("Unable to upload " + name);
                _overlay.AppendLog(name + " uploaded");

                string ps = client.SendCommand("ps").ToLower();
                if (!ps.Contains("cinema.jnior") && !ps.Contains("cinema.jar"))
                {
                    Ask(Resources.FILE_NOT_INGESTED.Replace("FILE_TYPE", "Macro"), "File Available...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                string verStr = client.SendCommand("registry AppData/Cinema/Version");
                Version version;
                // The version is the text after the first '='. With no '=', IndexOf gives -1 and
                // the whole reply is parsed. A reply ending "= 2.12" parses to 2.12, which is at
                // least 2.11.
                if (ps.Contains("cinema.jar") || (Version.TryParse(verStr.Substring(verStr.IndexOf("=") + 1).Trim(), out version) && version >= new Version("2.11")))
                {
                    Ask(Resources.FILE_NOT_READY.Replace("FILE_TYPE", "Macro"), "Macro File Loaded", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (Ask(Resources.RESTART_CINEMA.Replace("FILE_TYPE", "Macro"), "Restart Application?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // This already runs on RunOnJnior's worker thread, so it blocks on the event until
                // the restart reports completion. Its error is then rethrown for RunOnJnior to
                // show, and its result string, if any, is shown.
                CinemaTabs.RestartApp restart = new CinemaTabs.RestartApp();
                ManualResetEvent done = new ManualResetEvent(false);
                RunWorkerCompletedEventArgs result = null;
                restart.Status += new CinemaTabs.RestartApp.StatusHandler(text => _overlay.AppendLog(text));
                restart.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e) { result = e; done.Set(); };
                restart.Restart(new string[] { "cinema.jnior", "automation.jnior" }, jnior.IPAddress, jnior.Credentials);
                done.WaitOne();
                if (result.Error != null)
                    throw result.Error;
                Ask((string)result.Result ?? "The Macro file will be available shortly", "Restart Application", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                client.Close();
            }
        }
        #endregion

        #region events
        private void linkOpenLocalFile_LinkClicked(object sender, EventArgs e) { OpenLocalFile(); }
        private void linkOpenRemoteFile_LinkClicked(object sender, EventArgs e) { RunOnJnior("Opening Remote Macro File...", OpenRemoteFile); }
        private void linkClose_LinkClicked(object sender, EventArgs e) { CloseFile(); }
        private void linkFileSaveAs_LinkClicked(object sender, EventArgs e) { SaveFile(null); }
        private void linkPublishToJnior_LinkClicked(object sender, EventArgs e) { PublishToJnior(); }
        private void btnAddAction_Click(object sender, EventArgs e) { AddAction(); }
        private void btnRemoveAction_Click(object sender, EventArgs e) { RemoveAction(); }
        private void btnAddMacro_Click(object sender, EventArgs e) { AddMacro(); }
        private void btnRemoveMacro_Click(object sender, EventArgs e) { RemoveMacro(); }
        private void btnAddToMacro_Click(object sender, EventArgs e) { AddToMacro(); }
        private void btnRemoveFromMacro_Click(object sender, EventArgs e) { RemoveFromMacro(); }

        /// <summary>
        /// The menu items mirror the link states, which FileChanged and the file operations keep
        /// current.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            closeToolStripMenuItem.Enabled = linkClose.Enabled;
            publishToJniorToolStripMenuItem.Enabled = linkPublishToJnior.Enabled;
        }

        private void ShowSpreadsheet(bool show)
        {
            splitter2.Visible = show;
            dataGridView1.Visible = show;
            // Sending the grid to the back makes it dock first, so it takes the bottom edge below
            // its splitter.
            dataGridView1.SendToBack();
        }

        private void spreadsheetViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowSpreadsheet(spreadsheetViewToolStripMenuItem.Checked);
            // CreateSubKey opens the key, or creates it if it is missing, so the choice is kept
            // for the next start.
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool\\MacroTab")
                .SetValue("SpreadSheetView", spreadsheetViewToolStripMenuItem.Checked);
        }
        #endregion

        #region UI Properties
        /// <summary>
        /// Close and Publish follow this flag. Callers that clear it for a file that is open enable
        /// them again afterwards.
        /// </summary>
        public bool FileChanged
        {
            get { return _fileChanged; }
            set
            {
                _fileChanged = value;
                linkClose.Enabled = linkPublishToJnior.Enabled = value;
            }
        }
        #endregion

        #region private members
        /// <summary>
        /// The raw models that nodes are added to. The trees show them through sorted views, and
        /// GetActions and GetMacros sort them the same way.
        /// </summary>
        TreeModel actionModel = new TreeModel();
        TreeModel macroModel = new TreeModel();
        /// <summary>
        /// Kept so the macro view can be re-sorted after a time edit.
        /// </summary>
        SortedTreeModel sortedMacros;
        private string m_openFileName = null;
        /// <summary>
        /// Grid size set by UpdateGrid and read by SaveFile to bound what it writes.
        /// </summary>
        int usedRows = 0;
        int usedCols = 0;
        bool _fileChanged = false;
        /// <summary>
        /// True only inside Change, while it silences the model change handlers.
        /// </summary>
        bool _changing = false;
        #endregion

        /// <summary>
        /// Frees the components container, which owns the context menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Form Designer Code
        private IContainer components = null;
        private Panel panel2, panelActions, panelActionButtons, panelMacros, panelMacroButtons;
        private LinkLabel linkOpenLocalFile, linkOpenRemoteFile, linkClose, linkFileSaveAs, linkPublishToJnior;
        private Label lblWorkingFile;
        private TreeViewAdv tvaActions, tvaMacros;
        private TreeColumn tcDevice, tcAction, tcData, tcMacro, tcTiming, tcDescription;
        private NodeComboBox ncbDevice, ncbAction;
        private NodeTextBox ntbData, ntbMacroName, ntbTiming, ntbDescription;
        private Button btnAddAction, btnRemoveAction, btnAddMacro, btnRemoveMacro, btnAddToMacro, btnRemoveFromMacro;
        private Splitter splitter1, splitter2;
        private DataGridView dataGridView1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem closeToolStripMenuItem, publishToJniorToolStripMenuItem, removeActionToolStripMenuItem,
            removeMacroToolStripMenuItem, spreadsheetViewToolStripMenuItem;

        /// <summary>
        /// Buttons sit in a bottom-docked panel and stay anchored to its bottom-left corner.
        /// </summary>
        private static Button NewButton(string text, int x, EventHandler click)
        {
            Button button = new Button();
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button.Location = new Point(x, 6);
            button.Size = new Size(110, 23);
            button.Text = text;
            button.UseVisualStyleBackColor = true;
            button.Click += click;
            return button;
        }

        private static LinkLabel NewLink(string text, int x, LinkLabelLinkClickedEventHandler click)
        {
            LinkLabel link = new LinkLabel();
            link.AutoSize = true;
            link.Location = new Point(x, 10);
            link.Text = text;
            link.LinkClicked += click;
            return link;
        }

        /// <summary>
        /// Every node control must have one of these columns as its ParentColumn, which
        /// NewNodeControl sets.
        /// </summary>
        private static TreeViewAdv NewTree(TreeColumn[] columns, NodeControl[] controls, bool plusMinus, EventHandler selectionChanged)
        {
            TreeViewAdv tree = new TreeViewAdv();
            tree.BackColor = SystemColors.Window;
            foreach (TreeColumn column in columns)
                tree.Columns.Add(column);
            foreach (NodeControl control in controls)
                tree.NodeControls.Add(control);
            tree.Dock = DockStyle.Fill;
            tree.ShowLines = false;
            tree.ShowPlusMinus = plusMinus;
            tree.UseColumns = true;
            tree.SelectionChanged += selectionChanged;
            return tree;
        }

        private static TreeColumn NewColumn(string header, int width)
        {
            TreeColumn column = new TreeColumn();
            column.Header = header;
            column.SortOrder = SortOrder.None;
            column.Width = width;
            return column;
        }

        /// <summary>
        /// Edit on click follows editEnabled, so read-only columns such as the step description
        /// never open an editor.
        /// </summary>
        private static T NewNodeControl<T>(T control, string dataPropertyName, TreeColumn column, bool editEnabled) where T : BaseTextControl
        {
            control.DataPropertyName = dataPropertyName;
            control.EditEnabled = editEnabled;
            control.EditOnClick = editEnabled;
            control.LeftMargin = 3;
            control.ParentColumn = column;
            return control;
        }

        /// <summary>
        /// Controls are added with panelMacros first and panel2 last, so the top panel docks first,
        /// the actions panel and splitter below it, the grid and its splitter at the bottom, and
        /// the macros panel fills what remains. The device and time columns use virtual mode, so
        /// their values pass through the ValueNeeded and ValuePushed handlers. The grid is edited
        /// only by code, and it gets its content from UpdateGrid.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            SuspendLayout();
            linkOpenLocalFile = NewLink("Open Local File", 3, linkOpenLocalFile_LinkClicked);
            linkOpenRemoteFile = NewLink("Open Remote File", 90, linkOpenRemoteFile_LinkClicked);
            linkClose = NewLink("Close", 188, linkClose_LinkClicked);
            linkFileSaveAs = NewLink("Save As", 227, linkFileSaveAs_LinkClicked);
            linkPublishToJnior = NewLink("Publish to JNIOR", 280, linkPublishToJnior_LinkClicked);
            linkClose.Enabled = linkPublishToJnior.Enabled = false;
            lblWorkingFile = new Label();
            lblWorkingFile.AutoSize = true;
            lblWorkingFile.Location = new Point(3, 35);
            lblWorkingFile.Text = "Working File : < New File >";
            panel2 = new Panel();
            panel2.Dock = DockStyle.Top;
            panel2.Height = 60;
            panel2.Controls.AddRange(new Control[] { linkOpenLocalFile, linkOpenRemoteFile, linkClose, linkFileSaveAs, linkPublishToJnior, lblWorkingFile });

            tcDevice = NewColumn("Device", 250);
            tcAction = NewColumn("Action", 200);
            tcData = NewColumn("Data", 200);
            ncbDevice = NewNodeControl(new NodeComboBox(), "Text", tcDevice, true);
            ncbDevice.VirtualMode = true;
            ncbDevice.EditorShowing += ncbDevice_EditorShowing;
            ncbDevice.ValueNeeded += ncbDevice_ValueNeeded;
            ncbDevice.ValuePushed += ncbDevice_ValuePushed;
            ncbAction = NewNodeControl(new NodeComboBox(), "Action", tcAction, true);
            ncbAction.EditorShowing += ncbAction_EditorShowing;
            ntbData = NewNodeControl(new NodeTextBox(), "Data", tcData, true);
            ntbData.DrawText += ntbData_DrawText;
            tvaActions = NewTree(new TreeColumn[] { tcDevice, tcAction, tcData }, new NodeControl[] { ncbDevice, ncbAction, ntbData }, false, tvaActions_SelectionChanged);
            btnAddAction = NewButton("Add Action", 3, btnAddAction_Click);
            btnRemoveAction = NewButton("Remove Action", 119, btnRemoveAction_Click);
            btnRemoveAction.Enabled = false;
            panelActionButtons = new Panel();
            panelActionButtons.Dock = DockStyle.Bottom;
            panelActionButtons.Height = 32;
            panelActionButtons.Controls.AddRange(new Control[] { btnAddAction, btnRemoveAction });
            panelActions = new Panel();
            panelActions.Dock = DockStyle.Top;
            panelActions.Height = 150;
            panelActions.Controls.Add(tvaActions);
            panelActions.Controls.Add(panelActionButtons);
            splitter1 = new Splitter();
            splitter1.Dock = DockStyle.Top;

            tcMacro = NewColumn("Macro", 250);
            tcTiming = NewColumn("Time", 80);
            tcDescription = NewColumn("Action", 400);
            ntbMacroName = NewNodeControl(new NodeTextBox(), "Text", tcMacro, true);
            ntbMacroName.EditorShowing += ntbMacroName_EditorShowing;
            ntbTiming = NewNodeControl(new NodeTextBox(), null, tcTiming, true);
            ntbTiming.VirtualMode = true;
            ntbTiming.EditorShowing += ntbTiming_EditorShowing;
            ntbTiming.ValueNeeded += ntbTiming_ValueNeeded;
            ntbTiming.ValuePushed += ntbTiming_ValuePushed;
            ntbTiming.DrawText += ntbTiming_DrawText;
            ntbDescription = NewNodeControl(new NodeTextBox(), "Description", tcDescription, false);
            tvaMacros = NewTree(new TreeColumn[] { tcMacro, tcTiming, tcDescription }, new NodeControl[] { ntbMacroName, ntbTiming, ntbDescription }, true, tvaMacros_SelectionChanged);
            btnAddMacro = NewButton("Add Macro", 3, btnAddMacro_Click);
            btnRemoveMacro = NewButton("Remove Macro", 119, btnRemoveMacro_Click);
            btnAddToMacro = NewButton("Add To Macro", 235, btnAddToMacro_Click);
            btnRemoveFromMacro = NewButton("Remove From Macro", 351, btnRemoveFromMacro_Click);
            btnRemoveFromMacro.Width = 130;
            btnRemoveMacro.Enabled = btnRemoveFromMacro.Enabled = false;
            panelMacroButtons = new Panel();
            panelMacroButtons.Dock = DockStyle.Bottom;
            panelMacroButtons.Height = 32;
            panelMacroButtons.Controls.AddRange(new Control[] { btnAddMacro, btnRemoveMacro, btnAddToMacro, btnRemoveFromMacro });
            panelMacros = new Panel();
            panelMacros.Dock = DockStyle.Fill;
            panelMacros.Controls.Add(tvaMacros);
            panelMacros.Controls.Add(panelMacroButtons);

            dataGridView1 = new DataGridView();
            dataGridView1.AllowUserToAddRows = dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.DefaultCellStyle.Font = new Font("Microsoft Sans Serif", 6.75F);
            dataGridView1.Dock = DockStyle.Bottom;
            dataGridView1.EditMode = DataGridViewEditMode.EditProgrammatically;
            dataGridView1.Height = 150;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowTemplate.Height = 18;
            splitter2 = new Splitter();
            splitter2.Dock = DockStyle.Bottom;

            contextMenuStrip1 = new ContextMenuStrip(components);
            closeToolStripMenuItem = new ToolStripMenuItem("Close", null, linkClose_LinkClicked);
            publishToJniorToolStripMenuItem = new ToolStripMenuItem("Publish to Jnior", null, linkPublishToJnior_LinkClicked);
            removeActionToolStripMenuItem = new ToolStripMenuItem("Remove Action", null, btnRemoveAction_Click);
            removeMacroToolStripMenuItem = new ToolStripMenuItem("Remove Macro", null, btnRemoveMacro_Click);
            removeActionToolStripMenuItem.Enabled = removeMacroToolStripMenuItem.Enabled = false;
            spreadsheetViewToolStripMenuItem = new ToolStripMenuItem("Spreadsheet View", null, spreadsheetViewToolStripMenuItem_Click);
            spreadsheetViewToolStripMenuItem.CheckOnClick = true;
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                new ToolStripMenuItem("Open Local File", null, linkOpenLocalFile_LinkClicked),
                new ToolStripMenuItem("Open Remote File", null, linkOpenRemoteFile_LinkClicked),
                closeToolStripMenuItem,
                new ToolStripMenuItem("Save As", null, linkFileSaveAs_LinkClicked),
                new ToolStripSeparator(),
                publishToJniorToolStripMenuItem,
                new ToolStripSeparator(),
                new ToolStripMenuItem("Add Action", null, btnAddAction_Click),
                removeActionToolStripMenuItem,
                new ToolStripMenuItem("Add Macro", null, btnAddMacro_Click),
                removeMacroToolStripMenuItem,
                new ToolStripMenuItem("Add To Macro", null, btnAddToMacro_Click),
                new ToolStripSeparator(),
                spreadsheetViewToolStripMenuItem });
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelMacros);
            Controls.Add(splitter1);
            Controls.Add(panelActions);
            Controls.Add(splitter2);
            Controls.Add(dataGridView1);
            Controls.Add(panel2);
            Name = "MacroControl";
            Size = new Size(915, 426);
            Load += MacroControl_Load;
            ResumeLayout(false);
        }
        #endregion
    }
}
