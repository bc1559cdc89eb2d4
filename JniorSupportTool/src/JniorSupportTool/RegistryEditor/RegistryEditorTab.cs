/*
 * Shows one device's registry as a two-column tree of key names and values, and lets the user add,
 * edit, remove and refresh keys and folders through a JniorConnection and a RegistryModel.
 * AddJnior builds the connection, hooks its events, and adds one RegistryJniorNode root to
 * _treeModel with a placeholder child. After connect and login, the root folder "/" is listed.
 * Each ModelUpdated callback then rebuilds the children of the updated folder and requests the
 * values of its plain keys. Expanding, refreshing and the edit actions go through the same model
 * and disable the tree; the next ModelUpdated enables it again. Tree edits lock _treeModel, and UI
 * changes made from connection and model callbacks go through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;
using Common;
using Evraria;
using Evraria.Jnior;

namespace JniorSupportTool.RegistryEditor
{
    public class RegistryEditorTab : UserControlWithMainMenu
    {
        #region Member variables
        public System.Net.NetworkCredential Credentials { get; set; }
        /// <summary>
        /// The connection created by AddJnior. It stays null until then, and Connect uses that null
        /// to decide whether to show the device selection dialog first.
        /// </summary>
        private JniorConnection _jniorConnection;
        /// <summary>
        /// Set by AddJnior. Its UserName and Password drive the automatic login in
        /// jniorConnection_ConnectionSuccess.
        /// </summary>
        public JniorInfo JniorInfo { get; private set; }
        /// <summary>
        /// Created by AddJnior and also stored on the root node. Every read, write, listing and
        /// removal goes through it, and its ModelUpdated event is what rebuilds the tree.
        /// </summary>
        private RegistryModel _registryModel;
        /// <summary>
        /// Backing model of tvaRegistry and the lock object for every tree edit. Its top-level
        /// nodes are RegistryJniorNode roots, found by host text in GetJniorConnectionNode(string).
        /// </summary>
        private readonly Aga.Controls.Tree.TreeModel _treeModel;
        /// <summary>
        /// Full path, with trailing slash, of the folder last created by AddRegistryFolder. When a
        /// listing contains a key equal to it, registryModel_ModelUpdated expands and selects that
        /// node.
        /// </summary>
        private string _folderAdded;
        #endregion

        #region Initialization / Setup
        public RegistryEditorTab()
        {
            InitializeComponent();
            // The model is attached after InitializeComponent because the designer code sets
            // tvaRegistry.Model to null.
            _treeModel = new Aga.Controls.Tree.TreeModel();
            tvaRegistry.Model = _treeModel;
        }

        /// <summary>
        /// Runs when the connection opens. It swaps the Connect and Disconnect buttons on the UI
        /// thread, then logs in with the stored credentials. The reply arrives in
        /// jniorConnection_LoginReceived.
        /// </summary>
        private void jniorConnection_ConnectionSuccess(object sender, EventArgs e)
        {
            Invoke(new MethodInvoker(delegate
            {
                tsbConnect.Visible = false;
                connectToolStripMenuItem.Enabled = false;
                tsbDisconnect.Visible = true;
                disconnectToolStripMenuItem.Enabled = true;
            }));

            JniorConnection jniorConnection = (JniorConnection)sender;
            jniorConnection.Login(JniorInfo.UserName, JniorInfo.Password);
            // AddJnior calls BeginConnect before it creates _registryModel, so this can run while
            // the model is still null. On a reconnect, Reset clears the existing model's state.
            if (_registryModel != null) _registryModel.Reset();
        }

        /// <summary>
        /// An unplanned loss removes the whole hosting tab page from the parent registry tab.
        /// Parent must be a TabPage, or the cast throws.
        /// </summary>
        private void jniorConnection_ConnectionLost(object sender, EventArgs e)
        {
            RegistryEditorParentTab registryEditParentTab = Program.JNIOR_SUPPORT_MAIN.GetRegistryEditorParentTab();
            TabPage tabPage = (TabPage)Parent;
            registryEditParentTab.RemoveJnior(tabPage);
        }

        private void jniorConnection_ConnectionFailed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the login reply. LoginLevel None means the login did not succeed, so the user is
        /// prompted. Each Login from the dialog produces another LoginReceived, so prompting
        /// repeats until a login succeeds or the user cancels. A cancel shows an error and removes
        /// the tab.
        /// </summary>
        private void jniorConnection_LoginReceived(object sender, PacketEventArgs args)
        {
            JniorConnection jniorConnection = (JniorConnection)sender;
            if (jniorConnection.LoginLevel == JniorConnection.LOGIN_LEVEL.None)
            {
                Invoke(new MethodInvoker(delegate
                {
                    LoginDialog ld = new LoginDialog(jniorConnection.Host);
                    if (DialogResult.OK == ld.ShowDialog(this))
                    {
                        jniorConnection.Login(ld.UserName, ld.Password);
                    }
                    else
                    {
                        Invoke(new MethodInvoker(delegate
                        {
                            const string MESSAGE = "Registry Editor Failed because the user did not supply valid credentials";
                            const string CAPTION = "Registry Editor Failed";
                            MessageBox.Show(this, MESSAGE, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            RegistryEditorParentTab registryEditParentTab = Program.JNIOR_SUPPORT_MAIN.GetRegistryEditorParentTab();
                            TabPage tabPage = (TabPage)Parent;
                            registryEditParentTab.RemoveJnior(tabPage);
                        }));
                    }
                }));
            }
            else
            {
                // Listing "/" raises ModelUpdated for "/", which fills the root node and enables
                // the tree.
                _registryModel.ListFolder("/");
            }
        }

        #endregion

        #region RegistryEditor methods

        /// <summary>
        /// registryNode is the path the model just updated. Only a folder path, ending in "/", that
        /// matches an existing node is rebuilt. For example, an update for "/A/" holding "/A/x" and
        /// "/A/B/" gives B a placeholder and puts "/A/x" into one batched value read. The tree is
        /// re-enabled whether or not a rebuild happened.
        /// </summary>
        private void registryModel_ModelUpdated(object sender, string registryNode)
        {
            try
            {
                lock (_treeModel)
                {
                    RegistryModel registryModel = (RegistryModel)sender;
                    string host = registryModel.GetHost();
                    RegistryJniorNode jniorNode = GetJniorConnectionNode(host);
                    RegistryKeyNode parentNode = FindRegistryNode(jniorNode, registryNode);
                    if (parentNode != null && registryNode.EndsWith("/"))
                    {
                        IEnumerable<KeyValuePair<string, JniorRegistryKey>> keys = registryModel.GetKeys(registryNode);
                        // Drops the "Please Wait..." placeholder or the previous children before
                        // the fresh listing is added.
                        parentNode.Nodes.Clear();
                        List<string> keyNames = new List<string>();
                        foreach (KeyValuePair<string, JniorRegistryKey> pair in keys)
                        {
                            JniorRegistryKey registryKey = pair.Value;
                            RegistryKeyNode node = new RegistryKeyNode(registryKey.Key) { RegistryKey = registryKey };
                            // A folder gets a placeholder child so it shows an expander. Expanding
                            // it then triggers tvaRegistry_Expanded, which lists the folder.
                            if (registryKey.Key.EndsWith("/"))
                                node.Nodes.Add(new Aga.Controls.Tree.Node("Please Wait..."));
                            else
                                keyNames.Add(registryKey.Key);
                            parentNode.Nodes.Add(node);
                            
                            // Matches the folder just created by AddRegistryFolder, so the user
                            // lands on it: it is expanded and selected on the UI thread.
                            if (registryKey.Key.Equals(_folderAdded))
                            {
                                tvaRegistry.Invoke(
                                    new MethodInvoker(
                                        delegate
                                        {
                                            Aga.Controls.Tree.TreeNodeAdv tvaNode = tvaRegistry.FindNodeByTag(node);
                                            tvaNode.Expand();
                                            if (tvaRegistry.SelectedNode != null)
                                                tvaRegistry.SelectedNode.IsSelected = false;
                                            tvaNode.IsSelected = true;
                                            tvaRegistry.Select();
                                        }));
                            }
                        }
                        // Values of plain keys are requested in one call, and only when the folder
                        // had any.
                        if (keyNames.Count > 0)
                        {
                            JniorConnection jniorConnection = jniorNode.JniorConnection;
                            jniorConnection.ReadRegistryKeys(keyNames.ToArray());
                        }
                    }
                }
                // Undoes the Enabled = false set by the expand, refresh and edit actions, and
                // keeps the device root expanded.
                tvaRegistry.Invoke(new MethodInvoker(delegate
                {
                    tvaRegistry.Invalidate();
                    tvaRegistry.Enabled = true;
                    Aga.Controls.Tree.TreeNodeAdv node = tvaRegistry.FindNodeByTag(_treeModel.Nodes[0]);
                    node.Expand();
                }));
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed after being written to the console. A throw before the
                // Invoke above leaves tvaRegistry disabled.
                System.Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Depth-first search for the node whose RegistryKeyName equals registryNode exactly. It
        /// descends only into folders, names ending in "/", skips placeholder nodes, and returns
        /// null when nothing matches. The lock is re-entrant, so the recursion and callers already
        /// holding it do not block.
        /// </summary>
        private RegistryKeyNode FindRegistryNode(RegistryKeyNode parentNode, string registryNode)
        {
            lock (_treeModel)
            {
                if (parentNode.RegistryKeyName.Equals(registryNode))
                    return parentNode;

                foreach (Aga.Controls.Tree.Node child in parentNode.Nodes)
                {
                    if (!(child is RegistryKeyNode))
                        continue;
                    RegistryKeyNode childNode = ((RegistryKeyNode)child);
                    if (childNode.RegistryKeyName.Equals(registryNode))
                        return childNode;
                    else if (childNode.RegistryKeyName.EndsWith("/"))
                    {
                        RegistryKeyNode foundNode = FindRegistryNode(childNode, registryNode);
                        if (foundNode != null)
                            return foundNode;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Linear scan of the top-level nodes, comparing their text with the host string; it
        /// returns null when none matches. The cast relies on every top-level node being a
        /// RegistryJniorNode, which AddJnior ensures.
        /// </summary>
        private RegistryJniorNode GetJniorConnectionNode(string host)
        {
            lock (_treeModel)
            {
                foreach (Aga.Controls.Tree.Node node in _treeModel.Nodes)
                {
                    if (node.Text.Equals(host))
                    {
                        return (RegistryJniorNode)node;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Implement UserControlWithMainMenu
        /// <summary>
        /// Hands the host the same context menu the tree uses.
        /// </summary>
        public override ContextMenuStrip GetMenuStrip()
        {
            return contextMenuStrip1;
        }
        #endregion

        #region Jnior Connection
        /// <summary>
        /// Single-selection dialog. A cancel or an empty selection leaves the tab unchanged.
        /// </summary>
        private void AddJnior()
        {
            JniorSelection jniorSelection = new JniorSelection();
            jniorSelection.MultiSelect = false;
            if (jniorSelection.ShowDialog(this) == DialogResult.OK)
            {
                if (jniorSelection.SelectedJniors == null || jniorSelection.SelectedJniors.Length == 0)
                    return;
                AddJnior(jniorSelection.SelectedJniors[0]);
            }
        }

        /// <summary>
        /// Handlers are attached before BeginConnect so that no connection event is missed. The
        /// root node starts with a placeholder child, and the tree stays disabled until the first
        /// ModelUpdated. Parent must already be a TabPage, whose title becomes "Registry - " plus
        /// the IP address.
        /// </summary>
        public void AddJnior(JniorInfo jniorInfo)
        {
            if (jniorInfo == null)
                throw new ArgumentNullException("jniorInfo");
            JniorInfo = jniorInfo;
            _jniorConnection = new JniorConnection(jniorInfo.IPAddress, jniorInfo.ProtocolPort);
            _jniorConnection.ConnectionSuccess += jniorConnection_ConnectionSuccess;
            _jniorConnection.ConnectionFailed += jniorConnection_ConnectionFailed;
            _jniorConnection.ConnectionLost += jniorConnection_ConnectionLost;
            _jniorConnection.LoginReceived += new JniorConnection.PacketHandler(jniorConnection_LoginReceived);
            _jniorConnection.BeginConnect();
            RegistryJniorNode jniorNode = new RegistryJniorNode(_jniorConnection.Host);
            // The root carries the "/" key, so adding a key or folder with the root selected uses
            // "/" as the parent path.
            jniorNode.RegistryKey = _jniorConnection.Registry.GetRegistryKeyByName("/");
            jniorNode.Nodes.Add(new Aga.Controls.Tree.Node("Please Wait..."));
            jniorNode.JniorConnection = _jniorConnection;

            lock (_treeModel)
            {
                _registryModel = new RegistryModel(_jniorConnection);
                _registryModel.ModelUpdated += new RegistryModel.ModelUpdatedHandler(registryModel_ModelUpdated);
                jniorNode.RegistryModel = _registryModel;
                _treeModel.Nodes.Add(jniorNode);
            }
            TabPage tp = ((TabPage)Parent);
            tp.Text = "Registry - " + jniorInfo.IPAddress;
            Program.JNIOR_SUPPORT_MAIN.RenameControlMenu(tp.Text);
            tvaRegistry.Enabled = false;
        }

        #endregion

        #region Context Menu methods
        /// <summary>
        /// Each menu and toolbar handler below acts only when a row is selected, because the action
        /// methods cast tvaRegistry.SelectedNode.Tag without a null check.
        /// </summary>
        private void newRegistryKeyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                AddRegistryKey();
        }
        private void tsbAddRegistryKey_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                AddRegistryKey();
        }

        /// <summary>
        /// Works out the parent folder first. A selected folder is used as is; for a key,
        /// everything after the last slash is cut, e.g. "/A/x": LastIndexOf('/') = 2, giving "/A/".
        /// It then asks for a name and a value and writes the key, disabling the tree until the
        /// model reports back.
        /// </summary>
        private void AddRegistryKey()
        {
            RegistryKeyNode regKeyNode = (RegistryKeyNode)tvaRegistry.SelectedNode.Tag;
            string key = regKeyNode.RegistryKey.Key;
            if (!regKeyNode.RegistryKeyName.EndsWith("/"))
            {
                key = regKeyNode.RegistryKey.Key.Substring(0, regKeyNode.RegistryKey.Key.LastIndexOf('/') + 1);
            }

            string value = "";
            if (Utils.InputBox("Enter Registry Key Name", "Enter the Registry Key Name that you would like to add to " + key, ref value) == DialogResult.Cancel)
                return;
            key = key + value;
            if (string.IsNullOrEmpty(key) || !key.Contains("/"))
            {
                MessageBox.Show(this, "Invalid Registry Key", "Invalid Registry Key", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }
            string content = "";
            if (Utils.InputBox("Enter Registry Key Value", "Enter Registry Key Value for " + key, ref content) ==
                DialogResult.Cancel)
                return;
            // Removal elsewhere is done by writing an empty value, so an empty entry here ends the
            // add without any write.
            if (string.IsNullOrEmpty(content))
                return;
            _registryModel.WriteRegistryKey(key, content);
            tvaRegistry.Enabled = false;
        }

        private void editRegistryKeyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                EditRegistryKey();
        }

        private void tsbEditRegistryKey_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                EditRegistryKey();
        }
        private void tvaRegistry_DoubleClick(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                EditRegistryKey();
        }

        /// <summary>
        /// Folders are not editable. InputBox edits RegistryKey.Value in place through ref, and
        /// only OK sends the changed key to the model.
        /// </summary>
        private void EditRegistryKey()
        {
            RegistryKeyNode regKeyNode = (RegistryKeyNode)tvaRegistry.SelectedNode.Tag;
            if (regKeyNode.RegistryKeyName.EndsWith("/"))
                return;

            string value = regKeyNode.RegistryKey.Value;
            DialogResult dr = Utils.InputBox("Edit Registry Key", "Enter the value for " + regKeyNode.RegistryKey.Key, ref regKeyNode.RegistryKey.Value);
            if (dr == DialogResult.OK)
                _registryModel.UpdateRegistryKey(regKeyNode.RegistryKey);
            else
                regKeyNode.RegistryKey.Value = value; // InputBox writes back even on Cancel
        }

        private void removeRegistryKeyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                RemoveRegistryKeys();
        }

        private void tsbDeleteRegistryKey_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                RemoveRegistryKeys();
        }

        /// <summary>
        /// One confirmation covers all selected rows. Each key is removed by writing an empty value
        /// through UpdateRegistryKey, and its node is then detached locally without waiting for a
        /// new listing. A folder in the selection ends the loop.
        /// </summary>
        private void RemoveRegistryKeys()
        {
            DialogResult dr =
                MessageBox.Show(this, "Are you sure you want to remove the selected registry key?",
                                "Confirm Registry Key Removal",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question);
            if (DialogResult.Yes == dr)
            {
                for (int i =0; i < tvaRegistry.SelectedNodes.Count; i++)
                {
                    Aga.Controls.Tree.TreeNodeAdv node = tvaRegistry.SelectedNodes[i];
                    RegistryKeyNode regKeyNode = (RegistryKeyNode) node.Tag;
                    if (regKeyNode.RegistryKeyName.EndsWith("/"))
                        return;
                    regKeyNode.RegistryKey.Value = "";
                    _registryModel.UpdateRegistryKey(regKeyNode.RegistryKey);
                    Aga.Controls.Tree.Node parent = regKeyNode.Parent;
                    parent.Nodes.Remove(regKeyNode);
                    // Prunes ancestor folders left empty. Removing the only key of "/A/B/" removes
                    // B, and if A is then empty, A goes too.
                    while(parent.Nodes.Count == 0)
                    {
                        Aga.Controls.Tree.Node emptyFolder = parent;
                        parent = emptyFolder.Parent;
                        parent.Nodes.Remove(emptyFolder);
                    }
                }
            }
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                RefreshFolder();
        }
        private void tsbRefreshRegistryFolder_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                RefreshFolder();
        }

        /// <summary>
        /// Re-lists the selected folder, or the folder holding the selected key, using the same
        /// slash cut as AddRegistryKey. ModelUpdated then rebuilds that folder and enables the tree
        /// again.
        /// </summary>
        private void RefreshFolder()
        {
            RegistryKeyNode regKeyNode = (RegistryKeyNode)tvaRegistry.SelectedNode.Tag;
            string key = regKeyNode.RegistryKey.Key;

            if (!regKeyNode.RegistryKeyName.EndsWith("/"))
            {
                key = regKeyNode.RegistryKey.Key.Substring(0, regKeyNode.RegistryKey.Key.LastIndexOf('/') + 1);
            }
            _registryModel.ListFolder(key);
            tvaRegistry.Enabled = false;
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip menuStrip = (ContextMenuStrip)sender;
            Control control = menuStrip.SourceControl;
            Aga.Controls.Tree.TreeNodeAdv node = tvaRegistry.SelectedNode;
        }

        /// <summary>
        /// Every expansion of a registry node re-lists that folder from the device; placeholder
        /// nodes, whose Tag is not a RegistryKeyNode, are ignored. The owning root is found by
        /// walking up the parents, so each node uses its own device's model.
        /// </summary>
        private void tvaRegistry_Expanded(object sender, Aga.Controls.Tree.TreeViewAdvEventArgs e)
        {
            if (e.Node == null)
                return;
            if (!(e.Node.Tag is RegistryKeyNode))
                return;
            RegistryKeyNode regKeyNode = (RegistryKeyNode)e.Node.Tag;
            if (regKeyNode != null)
            {
                RegistryJniorNode jniorNode = GetJniorConnectionNode(regKeyNode);
                RegistryModel model = jniorNode.RegistryModel;
                model.ListFolder(regKeyNode.RegistryKeyName);
                tvaRegistry.Invoke(new MethodInvoker(delegate
                {
                    tvaRegistry.Enabled = false;
                }));
            }
        }

        /// <summary>
        /// Climbs Parent links until a RegistryJniorNode or a node without a parent is reached.
        /// Each cast assumes every ancestor is a RegistryKeyNode.
        /// </summary>
        private RegistryJniorNode GetJniorConnectionNode(RegistryKeyNode node)
        {
            while (!(node is RegistryJniorNode) && node.Parent != null)
            {
                node = (RegistryKeyNode) node.Parent;
            }
            return (RegistryJniorNode) node;
        }

        private void addRegistryFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                AddRegistryFolder();
        }

        private void deleteRegistryFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                DeleteRegistryFolder();
        }

        private void refreshFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                RefreshFolder();
        }

        #endregion

        #region Registry Editor Events
        
        /// <summary>
        /// Keeps the toolbar consistent with the selection. A folder allows deleting it, except for
        /// the device root, but not editing or removing a key. A key allows the reverse. Add and
        /// refresh are on whenever something is selected, and no selection turns every button off.
        /// </summary>
        private void tvaRegistry_SelectionChanged(object sender, EventArgs e)
        {
            tvaRegistry.Invoke( new MethodInvoker( delegate { 
            if (tvaRegistry.SelectedNode == null)
                DisableAllToolStripButtons();
            else
            {
                RegistryKeyNode regKeyNode = (RegistryKeyNode)tvaRegistry.SelectedNode.Tag;
                if (regKeyNode.RegistryKeyName.EndsWith("/"))
                {
                    tsbDeleteRegistryFolder.Enabled = !(regKeyNode is RegistryJniorNode);
                    tsbEditRegistryKey.Enabled = false;
                    tsbDeleteRegistryKey.Enabled = false;
                }
                else
                {
                    tsbDeleteRegistryFolder.Enabled = false;
                    tsbEditRegistryKey.Enabled = true;
                    tsbDeleteRegistryKey.Enabled = true;
                }
                tsbAddRegistryKey.Enabled = true;
                tsbAddRegistryFolder.Enabled = true;
                tsbRefreshRegistryFolder.Enabled = true;
            }}));
        }

        private void DisableAllToolStripButtons()
        {
            tsbAddRegistryKey.Enabled = false;
            tsbDeleteRegistryKey.Enabled = false;
            tsbEditRegistryKey.Enabled = false;
            tsbAddRegistryFolder.Enabled = false;
            tsbDeleteRegistryFolder.Enabled = false;
            tsbRefreshRegistryFolder.Enabled = false;
        }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Connect();
        }
        private void tsbConnect_Click(object sender, EventArgs e)
        {
            Connect();
        }

        /// <summary>
        /// The first call goes through the device selection dialog. Later calls reconnect the
        /// existing connection. ConnectionLost is removed before it is added so that repeated
        /// connects hold only one subscription.
        /// </summary>
        private void Connect()
        {
            if (_jniorConnection == null)
                AddJnior();
            else
            {
                _jniorConnection.ConnectionLost -= jniorConnection_ConnectionLost;
                _jniorConnection.ConnectionLost += jniorConnection_ConnectionLost;
                _jniorConnection.Connect();
            }
        }

        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void tsbDisconnect_Click(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void Disconnect()
        {
            if (_jniorConnection == null)
                return;
            // a chosen disconnect keeps the page, so that Connect can follow
            _jniorConnection.ConnectionLost -= jniorConnection_ConnectionLost;
            _jniorConnection.Disconnect();
            // Whenever _jniorConnection is set, AddJnior has already added the root node, so
            // Nodes[0] exists. The root is collapsed and the tree disabled until the next connect
            // lists it again.
            Aga.Controls.Tree.TreeNodeAdv node = tvaRegistry.FindNodeByTag(_treeModel.Nodes[0]);
            node.Collapse();
            tvaRegistry.Enabled = false;
            tsbConnect.Visible = true;
            connectToolStripMenuItem.Enabled = true;
            tsbDisconnect.Visible = false;
            disconnectToolStripMenuItem.Enabled = false;
        }

        private void tsbRemoveTab_Click(object sender, EventArgs e)
        {
            RemoveTab();
        }

        private void removeTabToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveTab();
        }

        /// <summary>
        /// Disconnects, then removes the hosting TabPage from its TabControl. When the control is
        /// not inside a TabPage, only the disconnect happens.
        /// </summary>
        public void RemoveTab()
        {
            if (_jniorConnection != null)
                _jniorConnection.Disconnect();
            if (!(Parent is TabPage))
                return;
            TabPage tp = (TabPage)Parent;
            TabControl tpc = (TabControl)tp.Parent;
            tpc.TabPages.Remove(tp);
        }
        

        private void tsbAddRegistryFolder_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
                AddRegistryFolder();
        }

        /// <summary>
        /// A folder is created by writing a "Comment" key inside it with placeholder text, and
        /// spaces in the name become underscores. Example: selected "/A/x" and name "My Dir" give
        /// parent "/A/", _folderAdded "/A/My_Dir/" and a write to "/A/My_Dir/Comment". Listing
        /// "/A/" then lets ModelUpdated select the new folder.
        /// </summary>
        private void AddRegistryFolder()
        {
            RegistryKeyNode regKeyNode = (RegistryKeyNode)tvaRegistry.SelectedNode.Tag;
            string key = regKeyNode.RegistryKey.Key;
            if (!regKeyNode.RegistryKeyName.EndsWith("/"))
            {
                key = regKeyNode.RegistryKey.Key.Substring(0, regKeyNode.RegistryKey.Key.LastIndexOf('/') + 1);
            }

            string value = "NewFolder";
            DialogResult dr = Utils.InputBox("Enter New Folder Name", "Enter the name of the foler you would like to add to " + key, ref value);
            if (dr == DialogResult.Cancel)
                return;
            value = value.Replace(" ", "_");
            _folderAdded = key + value + "/";
            string addFolder = _folderAdded + "Comment";
            string content = "This value is a placeholder.  You can change it at any time to make it meaningful";
            _registryModel.WriteRegistryKey(addFolder, content);
            _registryModel.ListFolder(key);
            tvaRegistry.Enabled = false;
        }

        /// <summary>
        /// After the remove request, the folder is detached locally. Its children are cleared, then
        /// it is unlinked from its parent, and the walk repeats upward while the parent it reaches
        /// has no children left. The menu item calls DeleteRegistryFolder without this local
        /// cleanup.
        /// </summary>
        private void tsbDeleteRegistryFolder_Click(object sender, EventArgs e)
        {
            if (tvaRegistry.SelectedNodes.Count > 0)
            {
                DeleteRegistryFolder();
                lock(_treeModel)
                {
                    Aga.Controls.Tree.TreeNodeAdv node = tvaRegistry.SelectedNode;
                    Aga.Controls.Tree.Node folderNode = (Aga.Controls.Tree.Node)node.Tag;

                    folderNode.Nodes.Clear();
                    while(folderNode.Nodes.Count == 0)
                    {
                        Aga.Controls.Tree.Node parent = folderNode.Parent;
                        folderNode.Parent = null;
                        folderNode = parent;
                    }
                    Console.WriteLine(_treeModel);
                }
            }
        }

        /// <summary>
        /// Asks the model to remove the selected folder by its full key path, e.g. "/A/B/". It
        /// changes no tree nodes itself.
        /// </summary>
        private void DeleteRegistryFolder()
        {
            RegistryKeyNode regKeyNode = (RegistryKeyNode)tvaRegistry.SelectedNode.Tag;
            if (regKeyNode is RegistryJniorNode)
                return; // the device itself, whose whole registry would go
            string key = regKeyNode.RegistryKey.Key;
            _registryModel.RemoveFolder(key);
        }

        /// <summary>
        /// Colors the key name from the node's TextColor. Placeholder rows keep the default color,
        /// and any exception is swallowed so that painting goes on.
        /// </summary>
        private void ntbKeyName_DrawText(object sender, DrawEventArgs e)
        {
            Aga.Controls.Tree.TreeNodeAdv node = e.Node;
            try
            {
                if (node.Tag is RegistryKeyNode)
                {
                    RegistryKeyNode regKeyNode = (RegistryKeyNode)node.Tag;
                    e.TextColor = regKeyNode.TextColor;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same coloring as the key name column, applied to the value column.
        /// </summary>
        private void ntbValue_DrawText(object sender, DrawEventArgs e)
        {
            Aga.Controls.Tree.TreeNodeAdv node = e.Node;
            try
            {
                if (node.Tag is RegistryKeyNode)
                {
                    RegistryKeyNode regKeyNode = (RegistryKeyNode)node.Tag;
                    e.TextColor = regKeyNode.TextColor;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistryEditorTab));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.refreshToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.newRegistryKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editRegistryKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeRegistryKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyKeyNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyKeyValueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.addRegistryFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteRegistryFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.removeTabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tvaRegistry = new Aga.Controls.Tree.TreeViewAdv();
            this.tcName = new Aga.Controls.Tree.TreeColumn();
            this.tcValue = new Aga.Controls.Tree.TreeColumn();
            this.nodeIcon = new Aga.Controls.Tree.NodeControls.NodeIcon();
            this.ntbKeyName = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.ntbValue = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbConnect = new System.Windows.Forms.ToolStripButton();
            this.tsbDisconnect = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAddRegistryKey = new System.Windows.Forms.ToolStripButton();
            this.tsbEditRegistryKey = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteRegistryKey = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAddRegistryFolder = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteRegistryFolder = new System.Windows.Forms.ToolStripButton();
            this.tsbRefreshRegistryFolder = new System.Windows.Forms.ToolStripButton();
            this.tsbRemoveTab = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshToolStripMenuItem1,
            this.toolStripMenuItem3,
            this.newRegistryKeyToolStripMenuItem,
            this.editRegistryKeyToolStripMenuItem,
            this.removeRegistryKeyToolStripMenuItem,
            this.copyKeyNameToolStripMenuItem,
            this.copyKeyValueToolStripMenuItem,
            this.toolStripMenuItem1,
            this.addRegistryFolderToolStripMenuItem,
            this.deleteRegistryFolderToolStripMenuItem,
            this.refreshFolderToolStripMenuItem,
            this.toolStripMenuItem4,
            this.removeTabToolStripMenuItem,
            this.toolStripMenuItem2,
            this.connectToolStripMenuItem,
            this.disconnectToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(189, 292);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // refreshToolStripMenuItem1
            // 
            this.refreshToolStripMenuItem1.Name = "refreshToolStripMenuItem1";
            this.refreshToolStripMenuItem1.Size = new System.Drawing.Size(188, 22);
            this.refreshToolStripMenuItem1.Text = "Refresh";
            this.refreshToolStripMenuItem1.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(185, 6);
            // 
            // newRegistryKeyToolStripMenuItem
            // 
            this.newRegistryKeyToolStripMenuItem.Name = "newRegistryKeyToolStripMenuItem";
            this.newRegistryKeyToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.newRegistryKeyToolStripMenuItem.Text = "Add Registry Key";
            this.newRegistryKeyToolStripMenuItem.Click += new System.EventHandler(this.newRegistryKeyToolStripMenuItem_Click);
            // 
            // editRegistryKeyToolStripMenuItem
            // 
            this.editRegistryKeyToolStripMenuItem.Name = "editRegistryKeyToolStripMenuItem";
            this.editRegistryKeyToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.editRegistryKeyToolStripMenuItem.Text = "Edit Registry Key";
            this.editRegistryKeyToolStripMenuItem.Click += new System.EventHandler(this.editRegistryKeyToolStripMenuItem_Click);
            // 
            // removeRegistryKeyToolStripMenuItem
            // 
            this.removeRegistryKeyToolStripMenuItem.Name = "removeRegistryKeyToolStripMenuItem";
            this.removeRegistryKeyToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.removeRegistryKeyToolStripMenuItem.Text = "Remove Registry Key";
            this.removeRegistryKeyToolStripMenuItem.Click += new System.EventHandler(this.removeRegistryKeyToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(185, 6);
            // 
            // addRegistryFolderToolStripMenuItem
            // 
            this.addRegistryFolderToolStripMenuItem.Name = "addRegistryFolderToolStripMenuItem";
            this.addRegistryFolderToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.addRegistryFolderToolStripMenuItem.Text = "Add Registry Folder";
            this.addRegistryFolderToolStripMenuItem.Click += new System.EventHandler(this.addRegistryFolderToolStripMenuItem_Click);
            // 
            // deleteRegistryFolderToolStripMenuItem
            // 
            this.deleteRegistryFolderToolStripMenuItem.Name = "deleteRegistryFolderToolStripMenuItem";
            this.deleteRegistryFolderToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.deleteRegistryFolderToolStripMenuItem.Text = "Delete Registry Folder";
            this.deleteRegistryFolderToolStripMenuItem.Click += new System.EventHandler(this.deleteRegistryFolderToolStripMenuItem_Click);
            // 
            // refreshFolderToolStripMenuItem
            // 
            this.refreshFolderToolStripMenuItem.Name = "refreshFolderToolStripMenuItem";
            this.refreshFolderToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.refreshFolderToolStripMenuItem.Text = "Refresh Folder";
            this.refreshFolderToolStripMenuItem.Click += new System.EventHandler(this.refreshFolderToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(185, 6);
            // 
            // removeTabToolStripMenuItem
            // 
            this.removeTabToolStripMenuItem.Name = "removeTabToolStripMenuItem";
            this.removeTabToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.removeTabToolStripMenuItem.Text = "Remove Tab";
            this.removeTabToolStripMenuItem.Visible = false;
            this.removeTabToolStripMenuItem.Click += new System.EventHandler(this.removeTabToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(185, 6);
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.connectToolStripMenuItem.Text = "Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // disconnectToolStripMenuItem
            // 
            this.disconnectToolStripMenuItem.Enabled = false;
            this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
            this.disconnectToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.disconnectToolStripMenuItem.Text = "Disconnect";
            this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.disconnectToolStripMenuItem_Click);
            // 
            // tvaRegistry
            // 
            this.tvaRegistry.BackColor = System.Drawing.SystemColors.Window;
            this.tvaRegistry.Columns.Add(this.tcName);
            this.tvaRegistry.Columns.Add(this.tcValue);
            this.tvaRegistry.ContextMenuStrip = this.contextMenuStrip1;
            this.tvaRegistry.DefaultToolTipProvider = null;
            this.tvaRegistry.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvaRegistry.DragDropMarkColor = System.Drawing.Color.Black;
            this.tvaRegistry.FirstVisibleRow = 0;
            this.tvaRegistry.FullRowSelect = true;
            this.tvaRegistry.LineColor = System.Drawing.SystemColors.ControlDark;
            this.tvaRegistry.Location = new System.Drawing.Point(0, 26);
            this.tvaRegistry.Model = null;
            this.tvaRegistry.Name = "tvaRegistry";
            this.tvaRegistry.NodeControls.Add(this.nodeIcon);
            this.tvaRegistry.NodeControls.Add(this.ntbKeyName);
            this.tvaRegistry.NodeControls.Add(this.ntbValue);
            this.tvaRegistry.SelectedNode = null;
            this.tvaRegistry.Size = new System.Drawing.Size(1071, 457);
            this.tvaRegistry.TabIndex = 2;
            this.tvaRegistry.Text = "treeViewAdv1";
            this.tvaRegistry.UseColumns = true;
            this.tvaRegistry.SelectionChanged += new System.EventHandler(this.tvaRegistry_SelectionChanged);
            this.tvaRegistry.Expanded += new System.EventHandler<Aga.Controls.Tree.TreeViewAdvEventArgs>(this.tvaRegistry_Expanded);
            this.tvaRegistry.DoubleClick += new System.EventHandler(this.tvaRegistry_DoubleClick);
            // 
            // tcName
            // 
            this.tcName.Header = "Key Name";
            this.tcName.MinColumnWidth = 400;
            this.tcName.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcName.TooltipText = null;
            this.tcName.Width = 500;
            // 
            // tcValue
            // 
            this.tcValue.Header = "Value";
            this.tcValue.MinColumnWidth = 300;
            this.tcValue.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcValue.TooltipText = null;
            this.tcValue.Width = 300;
            // 
            // nodeIcon
            // 
            this.nodeIcon.DataPropertyName = "Icon";
            this.nodeIcon.LeftMargin = 1;
            this.nodeIcon.ParentColumn = this.tcName;
            this.nodeIcon.ScaleMode = Aga.Controls.Tree.ImageScaleMode.Clip;
            // 
            // ntbKeyName
            // 
            this.ntbKeyName.DataPropertyName = "Text";
            this.ntbKeyName.IncrementalSearchEnabled = true;
            this.ntbKeyName.LeftMargin = 3;
            this.ntbKeyName.ParentColumn = this.tcName;
            this.ntbKeyName.DrawText += new System.EventHandler<Aga.Controls.Tree.NodeControls.DrawEventArgs>(this.ntbKeyName_DrawText);
            // 
            // ntbValue
            // 
            this.ntbValue.DataPropertyName = "Value";
            this.ntbValue.IncrementalSearchEnabled = true;
            this.ntbValue.LeftMargin = 3;
            this.ntbValue.ParentColumn = this.tcValue;
            this.ntbValue.DrawText += new System.EventHandler<Aga.Controls.Tree.NodeControls.DrawEventArgs>(this.ntbValue_DrawText);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbConnect,
            this.tsbDisconnect,
            this.toolStripSeparator2,
            this.tsbAddRegistryKey,
            this.tsbEditRegistryKey,
            this.tsbDeleteRegistryKey,
            this.toolStripSeparator1,
            this.tsbAddRegistryFolder,
            this.tsbDeleteRegistryFolder,
            this.tsbRefreshRegistryFolder,
            this.tsbRemoveTab});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1071, 26);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbConnect
            // 
            this.tsbConnect.Image = ((System.Drawing.Image)(resources.GetObject("tsbConnect.Image")));
            this.tsbConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbConnect.Margin = new System.Windows.Forms.Padding(3);
            this.tsbConnect.Name = "tsbConnect";
            this.tsbConnect.Size = new System.Drawing.Size(72, 20);
            this.tsbConnect.Text = "Connect";
            this.tsbConnect.Click += new System.EventHandler(this.tsbConnect_Click);
            // 
            // tsbDisconnect
            // 
            this.tsbDisconnect.Image = ((System.Drawing.Image)(resources.GetObject("tsbDisconnect.Image")));
            this.tsbDisconnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDisconnect.Margin = new System.Windows.Forms.Padding(3);
            this.tsbDisconnect.Name = "tsbDisconnect";
            this.tsbDisconnect.Size = new System.Drawing.Size(86, 20);
            this.tsbDisconnect.Text = "Disconnect";
            this.tsbDisconnect.Visible = false;
            this.tsbDisconnect.Click += new System.EventHandler(this.tsbDisconnect_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 26);
            // 
            // tsbAddRegistryKey
            // 
            this.tsbAddRegistryKey.Enabled = false;
            this.tsbAddRegistryKey.Image = ((System.Drawing.Image)(resources.GetObject("tsbAddRegistryKey.Image")));
            this.tsbAddRegistryKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAddRegistryKey.Margin = new System.Windows.Forms.Padding(3);
            this.tsbAddRegistryKey.Name = "tsbAddRegistryKey";
            this.tsbAddRegistryKey.Size = new System.Drawing.Size(116, 20);
            this.tsbAddRegistryKey.Text = "Add Registry Key";
            this.tsbAddRegistryKey.Click += new System.EventHandler(this.tsbAddRegistryKey_Click);
            // 
            // tsbEditRegistryKey
            // 
            this.tsbEditRegistryKey.Enabled = false;
            this.tsbEditRegistryKey.Image = ((System.Drawing.Image)(resources.GetObject("tsbEditRegistryKey.Image")));
            this.tsbEditRegistryKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbEditRegistryKey.Margin = new System.Windows.Forms.Padding(3);
            this.tsbEditRegistryKey.Name = "tsbEditRegistryKey";
            this.tsbEditRegistryKey.Size = new System.Drawing.Size(114, 20);
            this.tsbEditRegistryKey.Text = "Edit Registry Key";
            this.tsbEditRegistryKey.Click += new System.EventHandler(this.tsbEditRegistryKey_Click);
            // 
            // tsbDeleteRegistryKey
            // 
            this.tsbDeleteRegistryKey.Enabled = false;
            this.tsbDeleteRegistryKey.Image = ((System.Drawing.Image)(resources.GetObject("tsbDeleteRegistryKey.Image")));
            this.tsbDeleteRegistryKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeleteRegistryKey.Margin = new System.Windows.Forms.Padding(3);
            this.tsbDeleteRegistryKey.Name = "tsbDeleteRegistryKey";
            this.tsbDeleteRegistryKey.Size = new System.Drawing.Size(137, 20);
            this.tsbDeleteRegistryKey.Text = "Remove Registry Key";
            this.tsbDeleteRegistryKey.Click += new System.EventHandler(this.tsbDeleteRegistryKey_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 26);
            // 
            // tsbAddRegistryFolder
            // 
            this.tsbAddRegistryFolder.Enabled = false;
            this.tsbAddRegistryFolder.Image = ((System.Drawing.Image)(resources.GetObject("tsbAddRegistryFolder.Image")));
            this.tsbAddRegistryFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAddRegistryFolder.Margin = new System.Windows.Forms.Padding(3);
            this.tsbAddRegistryFolder.Name = "tsbAddRegistryFolder";
            this.tsbAddRegistryFolder.Size = new System.Drawing.Size(130, 20);
            this.tsbAddRegistryFolder.Text = "Add Registry Folder";
            this.tsbAddRegistryFolder.Click += new System.EventHandler(this.tsbAddRegistryFolder_Click);
            // 
            // tsbDeleteRegistryFolder
            // 
            this.tsbDeleteRegistryFolder.Enabled = false;
            this.tsbDeleteRegistryFolder.Image = ((System.Drawing.Image)(resources.GetObject("tsbDeleteRegistryFolder.Image")));
            this.tsbDeleteRegistryFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeleteRegistryFolder.Margin = new System.Windows.Forms.Padding(3);
            this.tsbDeleteRegistryFolder.Name = "tsbDeleteRegistryFolder";
            this.tsbDeleteRegistryFolder.Size = new System.Drawing.Size(141, 20);
            this.tsbDeleteRegistryFolder.Text = "Delete Registry Folder";
            this.tsbDeleteRegistryFolder.Click += new System.EventHandler(this.tsbDeleteRegistryFolder_Click);
            // 
            // tsbRefreshRegistryFolder
            // 
            this.tsbRefreshRegistryFolder.Enabled = false;
            this.tsbRefreshRegistryFolder.Image = ((System.Drawing.Image)(resources.GetObject("tsbRefreshRegistryFolder.Image")));
            this.tsbRefreshRegistryFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRefreshRegistryFolder.Margin = new System.Windows.Forms.Padding(3);
            this.tsbRefreshRegistryFolder.Name = "tsbRefreshRegistryFolder";
            this.tsbRefreshRegistryFolder.Size = new System.Drawing.Size(102, 20);
            this.tsbRefreshRegistryFolder.Text = "Refresh Folder";
            this.tsbRefreshRegistryFolder.Click += new System.EventHandler(this.tsbRefreshRegistryFolder_Click);
            // 
            // tsbRemoveTab
            // 
            this.tsbRemoveTab.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRemoveTab.Image = ((System.Drawing.Image)(resources.GetObject("tsbRemoveTab.Image")));
            this.tsbRemoveTab.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRemoveTab.Margin = new System.Windows.Forms.Padding(3);
            this.tsbRemoveTab.Name = "tsbRemoveTab";
            this.tsbRemoveTab.Size = new System.Drawing.Size(93, 20);
            this.tsbRemoveTab.Text = "Remove Tab";
            this.tsbRemoveTab.Visible = false;
            this.tsbRemoveTab.Click += new System.EventHandler(this.tsbRemoveTab_Click);
            // 
            // RegistryEditorTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvaRegistry);
            this.Controls.Add(this.toolStrip1);
            this.Name = "RegistryEditorTab";
            this.Size = new System.Drawing.Size(1071, 483);
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Owns contextMenuStrip1, which the designer creates with this container, so Dispose
        /// releases it.
        /// </summary>
        private IContainer components = null;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem newRegistryKeyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editRegistryKeyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeRegistryKeyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyKeyNameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyKeyValueToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        /// <summary>
        /// Its node controls bind by property name: "Icon" and "Text" under Key Name, and "Value"
        /// under Value, read from each node object.
        /// </summary>
        private Aga.Controls.Tree.TreeViewAdv tvaRegistry;
        private Aga.Controls.Tree.TreeColumn tcName;
        private Aga.Controls.Tree.TreeColumn tcValue;
        private Aga.Controls.Tree.NodeControls.NodeTextBox ntbKeyName;
        private Aga.Controls.Tree.NodeControls.NodeTextBox ntbValue;
        private Aga.Controls.Tree.NodeControls.NodeIcon nodeIcon;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbAddRegistryKey;
        private System.Windows.Forms.ToolStripButton tsbDeleteRegistryKey;
        private System.Windows.Forms.ToolStripButton tsbEditRegistryKey;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbAddRegistryFolder;
        private System.Windows.Forms.ToolStripButton tsbDeleteRegistryFolder;
        private System.Windows.Forms.ToolStripButton tsbRefreshRegistryFolder;
        /// <summary>
        /// tsbConnect and tsbDisconnect are shown one at a time. The connect and disconnect
        /// handlers swap them, together with the matching menu items.
        /// </summary>
        private System.Windows.Forms.ToolStripButton tsbConnect;
        private System.Windows.Forms.ToolStripButton tsbDisconnect;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsbRemoveTab;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        /// <summary>
        /// Hidden by the designer, as is tsbRemoveTab. RemoveTab stays reachable from code through
        /// its public method.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem removeTabToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disconnectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addRegistryFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteRegistryFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem refreshFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        #endregion
    }
}
