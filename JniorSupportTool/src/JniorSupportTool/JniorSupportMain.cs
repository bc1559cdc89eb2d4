/*
 * Builds the main window of the support tool and connects its menus to the tab pages it hosts. On
 * load it reads window placement, parallel update count, clock-offset allowance, view mode and the
 * update-check flag from application settings and the current user's registry key, then shows the
 * tabs for the chosen view. On close it writes those values back and asks for confirmation when
 * device or macro files are unsaved or an update is running. Switching tabs moves the selected
 * page's own menu into the main menu strip. A background thread compares released-file information
 * against the running version and the local update projects folder, and offers downloads that are
 * accepted only when their MD5 matches.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Collections.Generic;

using Evraria;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;

namespace JniorSupportTool
{
	/// <summary>
	/// JNIOR Support Tool for troubleshooting JNIOR devices.
	/// </summary>
	public partial class JniorSupportMain : Form
    {
        /// <summary>
        /// Running assembly version; supplies the major.minor suffix of the window title and is
        /// compared with the saved dismiss versions when tabs are selected.
        /// </summary>
        readonly Version _version = Assembly.GetExecutingAssembly().GetName().Version;
        /// <summary>
        /// Release entry for a newer support tool, stored by the update check on its worker thread
        /// and read later by the Install menu item; it stays null until a newer version has been
        /// found.
        /// </summary>
        private JObject _supportToolUpdate;

        /// <summary>
        /// Tab controls already recorded during this session as having new features to show, so
        /// each one is added at most once.
        /// </summary>
        List<UserControl> _newFeaturesShown = new List<UserControl>();

        /// <summary>
        /// Initialization for the Support Tool
        /// </summary>
        public JniorSupportMain()
        {
            // The log line comes first, so startup is recorded even if building the controls
            // fails.
            AppLog.Info(string.Format("JNIOR Support Tool Starting - Version {0}", Assembly.GetExecutingAssembly().GetName().Version));

            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Hooked before InitializeComponent so exceptions thrown while building the controls
            // also reach the handler, which logs them and shows them in a message box.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(UncaughtExceptionHandler);
            InitializeComponent();
            Text = Text + " - " + _version.Major + "." + _version.Minor;
        }

        /// <summary>
        /// Return the control for the tab control.  Normally for renaming.
        /// </summary>
        public TabControl GetTabControl()
        {
            // Exposes the designer's tab control so other code can rename or add pages.
            return tabControl1;
        }

        public JniorSupportTool.RegistryEditor.RegistryEditorParentTab GetRegistryEditorParentTab()
        {
	        // Exposes the registry editor host control created by the designer.
	        return registryEditorParentTab1;
        }
        
        /// <summary>
        /// Main load for the support tool
        /// </summary>
        /// <param name="sender">Object that sent the message</param>
        /// <param name="e">Event information</param>
        void JNIORSupportMain_Load(object sender, EventArgs e)
        {
            // The saved settings are applied before anything else, so the form appears with the
            // stored state, position and size; any failure while reading them falls back to a
            // maximized window.
            try
            {
                // Make sure these are set before anything else.
                WindowState = Properties.Settings.Default.MainWindowState;
                Location = Properties.Settings.Default.MainWindowLocation;
                Size = Properties.Settings.Default.MainWindowSize;
            }
            catch (Exception)
            {
                // Only the state is reset here; location and size keep whatever values the
                // designer gave them.
                WindowState = FormWindowState.Maximized;
            }

            try
            {
                // The key is opened writable but is not created here; when it is missing, both
                // values keep their static defaults.
                var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true);

                // If no async JNIOR count defined in the registry then add them
                if (regKey != null)
                {
                    var buff = regKey.GetValue("AsyncJniorUpdate");
                    if (buff != null)
                    {
                        // The stored parallel update count is parsed straight into the static
                        // field shared with the loader control, and anything above 25 is capped at
                        // 25.
                        int.TryParse(buff.ToString(), out LoaderUI.ASYNC_JNIOR_COUNT);
                        if (LoaderUI.ASYNC_JNIOR_COUNT > 25)
                            LoaderUI.ASYNC_JNIOR_COUNT = 25;
                        // The single current-device label is only meaningful when updates run one
                        // at a time, so it is visible only when the count is exactly 1.
                        loaderUI1.lblCurrentJnior.Visible = (LoaderUI.ASYNC_JNIOR_COUNT == 1);
                    }
                    buff = regKey.GetValue("TimeOffsetAllowance");
                    if (buff != null)
                    {
                        // Clock offset allowance in seconds, used by the beacon view; a stored
                        // value below 1, such as 0, is raised to 1.
                        int.TryParse(buff.ToString(), out BeaconUI.BeaconUI.TimeOffsetAllowance);
                        if (1 > BeaconUI.BeaconUI.TimeOffsetAllowance)
                            BeaconUI.BeaconUI.TimeOffsetAllowance = 1;
                    }
                }
                
                // The key is opened a second time for the view setting; when it is missing or has
                // no View value, the view defaults to "Cinema".
                regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true);
                var view = "Cinema";
                if (regKey != null)
                {
                    var buff = regKey.GetValue("View");
                    if (buff != null)
                    {
                        view = buff.ToString();
                    }
                }

                // A stored value of "Standard" checks the Standard menu item; any value other than
                // "Cinema", including "Standard", then goes through the else branch below and
                // removes the Devices and Macro tabs.
                if (view.Equals("Standard"))
                {
                    standardViewToolStripMenuItem.Checked = true;
                    cinemaViewToolStripMenuItem.Checked = false;
                }

                if (view.Equals("Cinema"))
                {
                    standardViewToolStripMenuItem.Checked = false;
                    cinemaViewToolStripMenuItem.Checked = true;
                }
                else
                {
                    // Each removal is guarded by Contains, so running this branch when the pages
                    // are already gone does no harm.
                    if (tabControl1.Controls.Contains(tabDevices))
                    {
                        tabControl1.Controls.Remove(tabDevices);
                    }
                    if (tabControl1.Controls.Contains(tabMacro))
                    {
                        tabControl1.Controls.Remove(tabMacro);
                    }
                }

                // The loader control receives the same view string, so its layout matches the
                // chosen tabs.
                loaderUI1.setView(view);
            }
            catch (Exception ex)
            {
                // Any registry or layout failure is reported in a dialog, and loading continues
                // with the menu items below.
                MessageBox.Show(this, ExceptionDetail.GetInfo(ex));
            }

            // The separator and Upload File item are always hidden at load; the upload tab is
            // reached through the Tools menu item that appears only while Shift or Control is
            // held.
            toolStripMenuItem1.Visible = false;
            uploadFileToolStripMenuItem.Visible = false;
            
            // Check for updates
            try
            {
                // Update checking is on unless the registry holds a CheckForUpdate value that
                // parses as false.
                bool checkForUpdate = true;

                // The key is created when missing, so the check below can always read from it.
                var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true) ?? Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool");
                if (regKey != null)
                {
                    var buff = regKey.GetValue("CheckForUpdate");
                    if (buff != null)
                    {
                        // bool.TryParse sets the flag to false when the stored text is not "True"
                        // or "False", so an unreadable value turns checking off.
                        bool.TryParse(buff.ToString(), out checkForUpdate);
                    }
                }

                if (checkForUpdate)
                {
                    checkForUpdatesToolStripMenuItem.Checked = true;
                    // Runs on a background thread and returns at once, so loading is not held up
                    // by the network.
                    CheckReleasedFilesForUpdate();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString());
            }


            // Reflects the stored terminal preference in the menu; the item's CheckOnClick then
            // keeps the checkmark in step with later clicks.
            usePuttyAsDefaultTerminalToolStripMenuItem.Checked = Configuration.GetUsePuttyAsDefault();
            // Calling the selection handler directly sets up the tab context menu for the first
            // tab, because no SelectedIndexChanged event fires at load.
            tabControl1_SelectedIndexChanged(tabControl1, new EventArgs());
            // Listens to the beacon tab's own menu so that its "chart memory" item can open memory
            // tabs in this form.
            beaconUI.GetMenuStrip().ItemClicked += new ToolStripItemClickedEventHandler(JniorSupportMain_ItemClicked);
        }

        void JNIORSupportMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The close reason is logged, so a shutdown caused by Windows or by Application.Exit
            // can be told apart from a user close.
            AppLog.Info("Support Tool Closing: " + e.CloseReason);

            // Window state, location and size are persisted first; these and the registry writes
            // below happen before the confirmation prompt, so they run even when the user then
            // cancels.
            Properties.Settings.Default.MainWindowState = WindowState;
            Properties.Settings.Default.MainWindowLocation = Location;
            Properties.Settings.Default.MainWindowSize = Size;
            Properties.Settings.Default.Save();

            // Kill any leftover memory tabs
            foreach (TabPage tab in tabControl1.Controls)
            {
                // Every page in the tab control holds its control at index 0; pages holding a
                // beacon memory chart are asked to remove themselves.
                if (tab.Controls[0] is BeaconMemoryTab)
                {
                    BeaconMemoryTab memory = (BeaconMemoryTab) tab.Controls[0];
                    memory.RemoveTab();
                }
            }


            var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true) ?? Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool");
            if (regKey != null)
            {
                // Stores the current parallel update count and offset allowance so the next Load
                // reads them back.
                regKey.SetValue("AsyncJniorUpdate", LoaderUI.ASYNC_JNIOR_COUNT);
                regKey.SetValue("TimeOffsetAllowance", BeaconUI.BeaconUI.TimeOffsetAllowance);
            }

            // Bit flags: 1 means an unsaved device file, 2 an unsaved macro file, 4 an update in
            // progress. Unsaved device file plus a running update gives 1 | 4 = 5, which picks the
            // combined message.
            int unsavedFiles = 0;
            if (deviceControl1.FileChanged)
            {
                unsavedFiles |= 1;
            }

            if (macroControl1.FileChanged)
            {
                unsavedFiles |= 2;
            }

            if (loaderUI1.InProgress)
            {
                unsavedFiles |= 4;
            }

            string message = null;
            // Each combination of the flags has its own sentence; 0 leaves message null, so no
            // prompt is shown.
            switch (unsavedFiles)
            {
                case 0x01:
                    message = "The open device file has unsaved changes.";
                    break;
                case 0x02:
                    message = "The open macro file has unsaved changes.";
                    break;
                case 0x03:
                    message = "The open device and macro files have unsaved changes.";
                    break;
                case 0x04:
                    message = "There is an update in progress.";
                    break;
                case 0x05:
                    message = "The open device file has unsaved changes and there is an update in progress.";
                    break;
                case 0x06:
                    message = "The open macro file has unsaved changes and there is an update in progress.";
                    break;
                case 0x07:
                    message = "The open device and macro files have unsaved changes and there is an update in progress.";
                    break;
                case 0x08:
                    message = "There have been changes made on the Cinema Configuration tab.";
                    break;
                default:
                    break;
            }
            if (message != null)
            {
                // The chosen sentence is followed by a yes/no question; answering No cancels the
                // close.
                DialogResult rc = MessageBox.Show(this, message + "  Are you sure you want to exit?", "Confirm Exit?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (DialogResult.No == rc)
                {
                    // Returning right after cancelling skips the temp folder deletion and the
                    // beacon close below, so a cancelled exit leaves them untouched.
                    e.Cancel = true;
                    return;
                }
                // The user has confirmed, so any running updates are cancelled before the window
                // closes.
                loaderUI1.CancelUpdates();
            }

            // Con't clean up if cancel is selected.
            if (Directory.Exists(Constants.UPDATE_PROJECTS_TEMP_FOLDER.FullName))
                Directory.Delete(Constants.UPDATE_PROJECTS_TEMP_FOLDER.FullName, true);

            // Closing the beacon control last lets its own shutdown run after every other step has
            // finished.
            beaconUI.Close();
        }


        /// <summary>
        /// Query for all JNIORs once the form is shown.  Delayed to allow Support tool to open and responses to filter in.
        /// </summary>
        /// <param name="sender">Object that sent the message</param>
        /// <param name="e">Event information</param>
        private void JNIORSupportMain_Shown(object sender, EventArgs e)
        {
            // Sleeps on the UI thread for one second after the form first appears, then broadcasts
            // the query for all devices so that replies arrive after the window is up.
            Thread.Sleep(1000); // Wait for support tool to open
            BeaconService.Beacon.SendQueryAllEx();
        }

        private void UncaughtExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object; this cast assumes it is an Exception, and the
            // result is logged and then shown in a message box.
            Exception ex = (Exception) e.ExceptionObject;
            AppLog.Error(ex);
            MessageBox.Show(ex.ToString());
        }

        #region menustrip

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, so exiting from the menu goes through the same save and
            // confirmation steps as closing the window.
            Close();
        }

        /// <summary>
        /// Passes straight through to the base Text; because it is sealed, the assignment in the
        /// constructor cannot reach an override in a derived class.
        /// </summary>
        public sealed override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// Click event for the about tab
        /// </summary>
        /// <param name="sender">Object that sent the message</param>
        /// <param name="e">Event information</param>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shown modally with this form as owner, so the main window is blocked until the
            // dialog closes.
            AboutBox dlg = new AboutBox();
            dlg.ShowDialog(this);
        }

        public void OpenUpdateProject(string updateProjectZip)
        {
            // A null path is ignored; otherwise the project is opened in the loader and the page
            // named "tabUpdate" is selected.
            if (updateProjectZip != null)
            {
                loaderUI1.OpenProject(updateProjectZip);
                SwitchToTab("tabUpdate");
            }
        }


        private void standardViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The choice is written to the registry so the next Load starts in Standard view; the
            // key is created if it does not exist yet.
            var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true) ?? Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool");
            if (regKey != null)
            {
                regKey.SetValue("View", "Standard");
            }

            // Standard view hides the Devices and Macro pages; Contains checks let the handler run
            // again without error.
            if (tabControl1.Controls.Contains(tabDevices))
            {
                tabControl1.Controls.Remove(tabDevices);
            }
            if (tabControl1.Controls.Contains(tabMacro))
            {
                tabControl1.Controls.Remove(tabMacro);
            }

            loaderUI1.setView("Standard");

            standardViewToolStripMenuItem.Checked = true;
            cinemaViewToolStripMenuItem.Checked = false;
        }

        /// <summary>
        /// Switching to Cinema view saves the choice, then rebuilds the page order.
        /// </summary>
        private void cinemaViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true) ?? Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool");
            if (regKey != null)
            {
                regKey.SetValue("View", "Cinema");
            }

            // Update and Logs are removed and added back after Devices and Macro, so the final
            // order ends with Devices, Macro, Update, Logs whatever the order was before.
            if (tabControl1.Controls.Contains(tabUpdate))
            {
                tabControl1.Controls.Remove(tabUpdate);
            }
            if (tabControl1.Controls.Contains(tabLogs))
            {
                tabControl1.Controls.Remove(tabLogs);
            }

            if (!tabControl1.Controls.Contains(tabDevices))
            {
                tabControl1.Controls.Add(tabDevices);
            }
            if (!tabControl1.Controls.Contains(tabMacro))
            {
                tabControl1.Controls.Add(tabMacro);
            }
            if (!tabControl1.Controls.Contains(tabUpdate))
            {
                tabControl1.Controls.Add(tabUpdate);
            }
            if (!tabControl1.Controls.Contains(tabLogs))
            {
                tabControl1.Controls.Add(tabLogs);
            }

            loaderUI1.setView("Cinema");
            cinemaViewToolStripMenuItem.Checked = true;
            standardViewToolStripMenuItem.Checked = false;
        }

        private void macroExecutionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opened without blocking, with this form as owner.
            MacroExecution dlg = new MacroExecution();
            dlg.Show(this);

            // ModifierKeys must equal a single key exactly; with Shift and Control held together
            // neither flag is true, so the dialog keeps its default height.
            bool shift = (ModifierKeys == Keys.Shift);
            bool control = (ModifierKeys == Keys.Control);
            // The taller height of 580 is used only when exactly Shift or exactly Control is held.
            if (shift | control)
                dlg.Height = 580;

        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog starts in the application folder; the new path is saved only when the
            // user confirms with OK.
            var dlg = new FolderBrowserDialog();
            dlg.SelectedPath = Constants.APPLICATION_FOLDER;
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                // When the key is missing it is created and opened again as writable before the
                // path is stored.
                var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true);
                if (regKey == null)
                {
                    Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool");
                    regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true);
                }
                if (regKey != null)
                {
                    regKey.SetValue("DefaultDirectory", dlg.SelectedPath);
                    // Besides saving the directory, the shared path constants are updated at once,
                    // so later file operations use the new folder.
                    Constants.SetPaths(dlg.SelectedPath);
                }
            }
        }

        private void uploadFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UploadFrm frm = new UploadFrm();
            frm.Show();
        }

        private void openDefaultDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens Explorer on the files folder from the shared constants.
            System.Diagnostics.Process.Start("explorer.exe", Constants.FILES_FOLDER);
        }

        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The key is created when missing, so the choice can always be saved.
            var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true);
            if (regKey == null)
            {
                regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool");
            }
            if (regKey != null)
            {
                // CheckOnClick has already flipped Checked before the Click event is raised, so
                // this reads the new state and stores "True" or "False" for the next Load.
                if (checkForUpdatesToolStripMenuItem.Checked)
                {
                    regKey.SetValue("CheckForUpdate", bool.TrueString);
                }
                else
                {
                    regKey.SetValue("CheckForUpdate", bool.FalseString);
                }
            }
        }

        
        /// <summary>
        /// Sets the caption of the main menu item that carries the selected tab's own menu.
        /// </summary>
        public void RenameControlMenu(string newName) {
            if (tabContextDropDownToolStripMenuItem != null)
                tabContextDropDownToolStripMenuItem.Text = newName;
        }

        /// <summary>
        /// If the tab has a menu strip then add it to the main menu, else remove it from the main memu.
        /// </summary>
        /// <param name="sender">Object that sent the message</param>
        /// <param name="e">Event information</param>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedTab can be null when the tab control has no pages; this handler assumes a
            // page is selected.
            TabPage t = tabControl1.SelectedTab;
            AppLog.Info(t.Text + " tab selected.");

            // The tab-specific menu takes the tab's caption, for example "Beacon".
            RenameControlMenu(t.Text);

            // Each page's content control sits at index 0; it decides which feature notes and
            // which menu apply.
            UserControl u = (UserControl)t.Controls[0];

            // Exact single-key checks, as in the other handlers: Shift and Control together count
            // as neither.
            bool shift = (ModifierKeys == Keys.Shift);
            bool control = (ModifierKeys == Keys.Control);
            string featureType = null;
            List<JObject> newFeatures = new List<JObject>();
            // Feature notes are built as JSON objects; entries with "Level":1 are sub-points of
            // the entry before them.
            if (u == beaconUI)
            {
                featureType = "Beacon Tab";
                newFeatures.Add(JObject.Parse("{\"Title\":\"Right Click Menu\",\"Message\":\"New navigation layout when you 'Right Click' on your JNIOR in the Beacon tab\"}"));
                newFeatures.Add(JObject.Parse("{\"Title\":\"Right Click Menu\",\"Message\":\"Choices are organized by functions to provide for easier navigation and addition of future commands\", \"Level\":1}"));
                newFeatures.Add(JObject.Parse("{\"Title\":\"Right Click Menu\",\"Message\":\"When you select, Tools / Open Classic Monitor, Configure, Control Application, it launches the Java Application from your PC, NOT the JNIOR.  This eliminates security issues with the browsers.\", \"Level\":1}"));
                newFeatures.Add(JObject.Parse("{\"Title\":\"Right Click Menu\",\"Message\":\"When you select, Tools / Open Web Page, the default web page installed on the JNIOR will be loaded in your browser.\", \"Level\":1}"));
                newFeatures.Add(JObject.Parse("{\"Title\":\"Message Column\",\"Message\":\"The new Message Column will show you informative messages.  These messages can be software updates that are available or error conditions that have occured on the JNIOR.  Use the reset attention menu item to reset the message about an error condition on your unit, by selecting Manage / Reset Attention Flag\"}"));
            }
            else if (u == registryEditorParentTab1)
            {
                featureType = "Registry Editor Tab";
                newFeatures.Add(JObject.Parse("{\"Title\":\"Multiple JNIORs can be added\",\"Message\":\"You can now add multiple JNIORs under the parent Registry Editor tab.  Just click on 'Add Jnior' and select one or more JNIOR(s).  Click on 'Remove JNIOR' to remove one.\"}"));
                newFeatures.Add(JObject.Parse("{\"Title\":\"Create Folder\",\"Message\":\"New commands were added to better manage the JNOR Registry.  Commands are available to Add / Edit / Remove registry keys.  Commands are also available to Add / Delete / Refresh a folder.  When adding a folder, a placeholder key is added so that the folder can exist.  The placeholder key value can be changed or removed once another key is added.\"}"));
            }
            else if (u == macroControl1)
            {
                // Selecting the designer's Macro tab while holding exactly Shift or exactly
                // Control adds another Macro tab next to it.
                if (shift || control)
                {
                    // The new page is selected inside AddMacroTab, which runs this handler again;
                    // its control is a new MacroControl, not macroControl1, so this branch does
                    // not repeat.
                    AddMacroTab();
                }
            }
            else if (u == snapshotTab1)
            {
                featureType = "Snapshot Tab";
                newFeatures.Add(JObject.Parse("{\"Title\":\"\",\"Message\":\"Snapshots are now organized into folders by JNIOR hostname.\"}"));
                newFeatures.Add(JObject.Parse("{\"Title\":\"Automatic Packaging\",\"Message\":\"Snapshots are now automatically packaged into zip files.  In previous versions, the Snapshot procedure would put the files from the JNIOR in a folder and require you to zip them.\"}"));
                newFeatures.Add(JObject.Parse("{\"Title\":\"Drag and Drop\",\"Message\":\"You can now drag and drop your Snapshots.  For instance, you can drag a Snapshot zip file into your favorite email client if you want to send it to Vendorco.\"}"));
            }

            // Only tabs that set a feature type check the dismiss version.
            if (featureType != null)
            {
                // Defaults to 0.0, so with no stored value any running version counts as newer.
                Version userFeatureDismissVersion = new Version(0, 0);
                // Each tab has its own saved dismiss version; for example, a running 3.2 against a
                // stored "3.1" passes the check below.
                if (u == beaconUI && !string.IsNullOrEmpty(Properties.Settings.Default.BeaconFeatureDismissVersion))
                    userFeatureDismissVersion = new Version(Properties.Settings.Default.BeaconFeatureDismissVersion);
                if (u == loaderUI1 && !string.IsNullOrEmpty(Properties.Settings.Default.UpdateFeatureDismissVersion))
                    userFeatureDismissVersion = new Version(Properties.Settings.Default.UpdateFeatureDismissVersion);
                if (u == registryEditorParentTab1 && !string.IsNullOrEmpty(Properties.Settings.Default.RegistryEditorFeatureDismissVersion))
                    userFeatureDismissVersion = new Version(Properties.Settings.Default.RegistryEditorFeatureDismissVersion);
                if (u == snapshotTab1 && !string.IsNullOrEmpty(Properties.Settings.Default.SnapshotFeatureDismissVersion))
                    userFeatureDismissVersion = new Version(Properties.Settings.Default.SnapshotFeatureDismissVersion);

                // The control is added at most once per session, and only while the running
                // version is newer than the one the user dismissed.
                if (_version > userFeatureDismissVersion && !_newFeaturesShown.Contains(u))
                {
                    _newFeaturesShown.Add(u);
                }
            }

            try
            {
                // A content control that is not a UserControlWithMainMenu makes the cast throw;
                // the catch then hides the tab menu.
                UserControlWithMainMenu uwmm = (UserControlWithMainMenu)u;
                var contextMenu = uwmm.GetMenuStrip();
                if (contextMenu != null)
                {
                    // The tab's own menu strip becomes the drop-down of the main menu item, so its
                    // items appear in the main menu while the tab is selected.
                    tabContextDropDownToolStripMenuItem.DropDown = contextMenu;
                    tabContextDropDownToolStripMenuItem.Visible = true;
                }
                else
                    tabContextDropDownToolStripMenuItem.Visible = false;
            }
            catch (Exception)
            {
                tabContextDropDownToolStripMenuItem.Visible = false;
            }
        }

        public void AddMacroTab()
        {
            // The new control copies the designer's settings for macroControl1, including its
            // Name, so the extra page looks the same as the designer's Macro tab.
            var macro = new MacroControl();
            macro.Dock = DockStyle.Fill;
            macro.FileChanged = false;
            macro.Location = new System.Drawing.Point(0, 0);
            macro.Margin = new System.Windows.Forms.Padding(4);
            macro.Name = "macroControl1";
            macro.Size = new System.Drawing.Size(915, 426);
            macro.TabIndex = 0;

            var tp = new TabPage();
            tp.Controls.Add(macro);
            tp.Location = new System.Drawing.Point(4, 22);
            tp.Name = "tabMacro";
            tp.Size = new System.Drawing.Size(915, 426);
            tp.TabIndex = 3;
            tp.Text = "Macro";
            tp.UseVisualStyleBackColor = true;

            // Inserting at SelectedIndex + 1 places the page right after the current one; with no
            // page selected the index is -1 and the page goes first.
            var idx = tabControl1.SelectedIndex;
            tabControl1.TabPages.Insert(idx+1, tp);
            // Selecting the new page raises SelectedIndexChanged, which updates the tab menu for
            // it.
            tabControl1.SelectedTab = tp;
        }

        public void AddDeviceTab()
        {
            // Built the same way as the macro page, with the device control's designer settings.
            var device = new DeviceControl();
            device.Dock = DockStyle.Fill;
            device.FileChanged = false;
            device.Location = new System.Drawing.Point(0, 0);
            device.Margin = new System.Windows.Forms.Padding(4);
            device.Name = "deviceControl1";
            device.Size = new System.Drawing.Size(915, 426);
            device.TabIndex = 0;

            var tp = new TabPage();
            tp.Controls.Add(device);
            tp.Location = new System.Drawing.Point(4, 22);
            // This page is named "tabDevice", not "tabDevices", so selecting a tab by the
            // designer's name does not find these extra pages.
            tp.Name = "tabDevice";
            tp.Size = new System.Drawing.Size(915, 426);
            tp.TabIndex = 3;
            tp.Text = "Devices";
            tp.UseVisualStyleBackColor = true;

            // Inserted right after the current tab and then selected.
            var idx = tabControl1.SelectedIndex;
            tabControl1.TabPages.Insert(idx+1, tp);
            tabControl1.SelectedTab = tp;
        }

        public void AddUpdateTab()
        {
            // A separate loader instance; it does not share state with loaderUI1 except through
            // the static parallel-count field.
            var loaderUI = new LoaderUI();
            loaderUI.Dock = DockStyle.Fill;
            loaderUI.Location = new System.Drawing.Point(0, 0);
            loaderUI.Margin = new System.Windows.Forms.Padding(4);
            loaderUI.Name = "loaderUI1";
            loaderUI.Size = new System.Drawing.Size(915, 426);
            loaderUI.TabIndex = 0;

            var tp = new TabPage();
            tp.Controls.Add(loaderUI);
            tp.Location = new System.Drawing.Point(4, 22);
            // Shares the Name "tabUpdate" with the designer's page, so SwitchToTab("tabUpdate")
            // picks whichever page with that name the tab control finds first.
            tp.Name = "tabUpdate";
            tp.Size = new System.Drawing.Size(915, 426);
            tp.TabIndex = 5;
            tp.Text = "Update";
            tp.UseVisualStyleBackColor = true;

            // Inserted right after the current tab and then selected.
            var idx = tabControl1.SelectedIndex;
            tabControl1.TabPages.Insert(idx+1, tp);
            tabControl1.SelectedTab = tp;
        }

        private void commandLineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();

            // Check the Settings to see if Putty is to be used as default.
            bool checkSettings = Configuration.GetUsePuttyAsDefault();
            try
            {
                // With the terminal preference set, the external terminal is started by file name
                // and must be found on the system path; otherwise the bundled command line program
                // is written out from resources and its path is started.
                if (checkSettings)
                    processStartInfo.FileName = "Putty.exe";
                else
                {
                    string filePath = ExtractExe.Extract(Properties.Resources.JniorCommandLine, "JniorCommandLine.exe");
                    processStartInfo.FileName = filePath;
                }
                System.Diagnostics.Process.Start(processStartInfo);
            }
            catch (Exception ex)
            {
                // The message depends on which program failed: the bundled one is named by path,
                // the external terminal gets install advice.
                if (!checkSettings)
                {
                    MessageBox.Show(this, "Error executing " + processStartInfo.FileName + "\r\n\r\n" + ex.Message);
                }
                else
                {
                    MessageBox.Show(this, "Error launching PuTTY.  Please make sure you have it installed and that you can launch it from the Windows command line.\r\n\r\n" + ex.Message);
                }
            }
        }

        private void JniorSupportMain_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            Evraria.JniorInfo info = null;
            // Only the beacon menu's "chart memory" item is handled here, matched without regard
            // to case; every other click returns at once.
            if (!e.ClickedItem.Text.Equals("chart memory", System.StringComparison.CurrentCultureIgnoreCase))
                return;

            // Charting needs exactly one selected row; with none or several nothing happens.
            if (beaconUI.SelectedItems.Count == 1)
            {
                // The row's Tag carries the device information; a null Tag means the device has
                // not answered a query yet, which shows the warning below.
                info = (JniorInfo)beaconUI.SelectedItems[0].Tag;
                if (info != null)
                {
                    // IPAddress.Parse throws on a malformed address string, and nothing in this
                    // handler catches it.
                    System.Net.IPAddress ip = System.Net.IPAddress.Parse(info.IPAddress);
                    string title = "Memory - " + ip;
                    // Pages are looked up by Name, and the name is set to the title, so a second
                    // request for the same address reuses the existing tab instead of adding one.
                    if (tabControl1.TabPages[title] == null)
                    {
                        BeaconMemoryTab beaconMemoryTab = new BeaconMemoryTab(ip, info.SerialNumber);
                        // The new tab subscribes to beacon memory events before being shown, so it
                        // receives readings from the start.
                        BeaconService.Beacon.JniorMemory += new BeaconService.Beacon.BeaconEventHandler(beaconMemoryTab.Beacon_JniorMemory);
                        beaconMemoryTab.Dock = DockStyle.Fill;

                        System.Windows.Forms.TabPage beaconMemoryPage = new System.Windows.Forms.TabPage(title);
                        beaconMemoryPage.Controls.Add(beaconMemoryTab);
                        beaconMemoryPage.Location = new System.Drawing.Point(4, 22);
                        beaconMemoryPage.Name = title;
                        beaconMemoryPage.Size = new System.Drawing.Size(915, 426);
                        beaconMemoryPage.TabIndex = 4;
                        beaconMemoryPage.UseVisualStyleBackColor = true;

                        // A page created on the line above cannot already be present, so this
                        // check always passes and the page is added.
                        if (!tabControl1.Controls.Contains(beaconMemoryPage))
                        {
                            tabControl1.Controls.Add(beaconMemoryPage);
                            int i = tabControl1.TabPages.IndexOf(beaconMemoryPage);
                            // The tooltip is placed at the new tab's header rectangle and is shown
                            // for 5000 ms.
                            var rec = tabControl1.GetTabRect(i);
                            ToolTip tp = new ToolTip();
                            tp.ToolTipTitle = "Tab Added";
                            tp.UseAnimation = true;
                            tp.Show("The memory tab has been added", beaconMemoryPage, rec.X, rec.Y, 5000);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(this,
                        "The JNIOR Selected has either not yet responded to the query request or is not on the network.  Try again in a few seconds and if the error persists please check the JNIOR and network settings.",
                        "JNIOR Not Found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void setSimultaneousUpdateCountToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The current value seeds the input box; Cancel leaves the count unchanged.
            string jniorCount = LoaderUI.ASYNC_JNIOR_COUNT.ToString();
            if (DialogResult.OK != Utils.InputBox("Parallel JNIOR Updates", "Enter the number of JNIOR Updates that can run in parallel", ref jniorCount))
                return;
            // TryParse writes 0 on failure, which the lower bound then raises to 1; the final
            // range is 1 to 25, so entering "40" stores 25 and "abc" stores 1.
            int.TryParse(jniorCount, out LoaderUI.ASYNC_JNIOR_COUNT);
            if (LoaderUI.ASYNC_JNIOR_COUNT > 25)
                LoaderUI.ASYNC_JNIOR_COUNT = 25;
            if (1 > LoaderUI.ASYNC_JNIOR_COUNT)
                LoaderUI.ASYNC_JNIOR_COUNT = 1;
            // The single current-device label is shown only when updates run one at a time.
            loaderUI1.lblCurrentJnior.Visible = (LoaderUI.ASYNC_JNIOR_COUNT == 1);
        }

        private void setTimeOffsetAllowanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The allowance is shown in seconds and edited as text.
            string timeOffsetAllowance = BeaconUI.BeaconUI.TimeOffsetAllowance.ToString();
            if (DialogResult.OK != Utils.InputBox("Time Offset Allowance", "Enter the number of seconds that a JNIOR clock can be off before reporting in the Message Column", ref timeOffsetAllowance))
                return;
            // The value is kept at 1 or more, with no upper limit; unparsable text becomes 0 and
            // then 1.
            int.TryParse(timeOffsetAllowance, out BeaconUI.BeaconUI.TimeOffsetAllowance);
            if (1 > BeaconUI.BeaconUI.TimeOffsetAllowance)
                BeaconUI.BeaconUI.TimeOffsetAllowance = 1;
        }

        /// <summary>
        /// Requested by click menu tab
        /// </summary>
        internal void SwitchToTab(string tabName)
        {
            // Selects the page whose Name, not caption, matches the given string.
            tabControl1.SelectTab(tabName);
        }

        private void DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Every menu click is logged as "Parent > Item clicked"; a top-level item has no
            // owner, so its line starts with an empty parent.
            AppLog.Info(((e.ClickedItem.OwnerItem != null) ? e.ClickedItem.OwnerItem.Text : "") + " > " + e.ClickedItem.Text + " clicked");
        }

        private void toolsToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // Evaluated each time the Tools menu opens, so the hidden item appears only while
            // exactly Shift or exactly Control is held.
            bool shift = (Control.ModifierKeys == Keys.Shift);
            bool control = (Control.ModifierKeys == Keys.Control);
            showUploadTabToolStripMenuItem.Visible = (shift | control);
        }

        private void hexStringSenderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The bundled program is written out from the application resources and started
                // from the returned path; any failure is reported with the exception message.
                string filePath = ExtractExe.Extract(Properties.Resources.HexStringSender, "HexStringSender.exe");
                var processStartInfo = new System.Diagnostics.ProcessStartInfo();
                processStartInfo.FileName = filePath;
                System.Diagnostics.Process.Start(processStartInfo);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error executing Hex String Sender\r\n\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Look in the released files list for an update.  Possible updates are Support Tool and All-In-One.
        /// </summary>
        private void CheckReleasedFilesForUpdate()
        {
            // All network, hashing and registry work runs on a background thread; dialogs and most
            // menu changes are sent back to the UI thread with Invoke.
            ThreadStart ts = new ThreadStart(() =>
            {
                try
                {
                    // When no release information comes back, the worker ends without changes.
                    JObject jObject = ReleasedFiles.GetReleasedFileInformation();
                    if (jObject == null)
                        return;

                    // ProductsByName maps product names to release entries; only "support-tool"
                    // and "all-in-one" are acted on, matched without regard to case.
                    foreach (JProperty productNameToReleaseInfo in jObject["ProductsByName"])
                    {
                        JToken productInfo = productNameToReleaseInfo.Value;

                        if ("support-tool".Equals(productNameToReleaseInfo.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            Version localVersion = Assembly.GetExecutingAssembly().GetName().Version;
                            string versionString = (string)productInfo["Version"];
                            // new Version throws when the release entry's version string is not
                            // valid; the outer catch then writes the exception to the console and
                            // the check ends.
                            Version remoteVersion = new Version(versionString);
                            bool rememberMe = false;
                            var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true) ?? Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool");
                            if (regKey != null)
                            {
                                var buff = regKey.GetValue("DontRemindMeVersion");
                                if (buff != null)
                                {
                                    Version dontRemindMeVersion = new Version(buff.ToString());
                                    // A stored DontRemindMeVersion equal to the remote version
                                    // suppresses the automatic notice for that release.
                                    rememberMe = (dontRemindMeVersion == remoteVersion);
                                }
                            }

                            // A manual check that finds no newer version says so, and rememberMe
                            // is set so the notice below is skipped.
                            if (_manualQuery && remoteVersion <= localVersion)
                            {
                                Invoke(new MethodInvoker(() =>
                                {
                                    MessageBox.Show(this, "You have the latest version of the Support Tool", "Latest Version Currently Running", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }));
                                rememberMe = true;
                            }

                            // A newer remote version is announced when the user has not suppressed
                            // it or asked for the check manually; for example, local 3.1 against
                            // remote 3.2 with no stored value shows the notifier.
                            if ((!rememberMe || _manualQuery) && remoteVersion > localVersion)
                            {
                                // Stored for the Install menu item, which reads the name, version,
                                // MD5 and file name from this entry.
                                _supportToolUpdate = (JObject)productInfo;
                                updateAvailableToolStripMenuItem.Visible = true;

                                Invoke(new MethodInvoker(() =>
                                {
                                    installToolStripMenuItem.Text = "Install " + versionString;
                                    var notifier = new TaskbarNotifierDemo.UpdateAvailableNotifier();
                                    notifier.SetReleaseInfo(productInfo);
                                    notifier.Show();
                                }));
                            }
                        }
                        else if ("all-in-one".Equals(productNameToReleaseInfo.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            // These release fields drive the check: the file name is searched for
                            // locally, the MD5 validates local and downloaded copies, and the URL
                            // is the download source.
                            string remoteMd5 = (string) productInfo["MD5"];
                            string url = (string) productInfo["URL"];
                            string filename = (string) productInfo["FileName"];
                            string versionString = (string)productInfo["Version"];
                            AppLog.Info("all-in-one download - filename: " + filename + ", md5: " + remoteMd5 + ", url: " + url);

                            bool fileNeeded = true;

                            var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true) ?? Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool");
                            if (regKey != null)
                            {
                                var buff = regKey.GetValue("IgnoreRemoteVersion");
                                if (buff != null)
                                {
                                    string ignoredVersion = buff.ToString();
                                    // A version the user already declined or saved is recorded as
                                    // IgnoreRemoteVersion; when it matches the released version no
                                    // prompt is needed.
                                    fileNeeded = (versionString != ignoredVersion);
                                    AppLog.Info(string.Format("all-in-one download - ignore registry key valid, set file fileNeeded to false: {0}", fileNeeded));
                                }
                            }

                            // The file name is used as a search pattern in the update projects
                            // folder; only the first match is hashed.
                            string[] foundFiles = Directory.GetFiles(Constants.UPDATE_PROJECTS_FOLDER, filename);
                            AppLog.Info(string.Format("all-in-one download - foundFiles: {0}", foundFiles.Length));
                            if (foundFiles != null && foundFiles.Length != 0)
                            {
                                using (var md5 = MD5.Create())
                                {
                                    using (var stream = File.OpenRead(foundFiles[0]))
                                    {
                                        byte[] hash = md5.ComputeHash(stream);
                                        // BitConverter gives dash-separated upper-case hex such as
                                        // "AB-CD-EF"; removing the dashes gives "ABCDEF", which is
                                        // then compared with the remote MD5 ignoring case.
                                        string md5String = BitConverter.ToString(hash).Replace("-", "");
                                        AppLog.Info("all-in-one download - md5String: " + md5String);
                                        if (md5String.Equals(remoteMd5, StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            // A local copy with the same MD5 means the project is
                                            // already present, even if its version was never
                                            // recorded.
                                            fileNeeded = false;
                                            AppLog.Info(string.Format("all-in-one download - all-in-one already present, set file fileNeeded to false: {0}", fileNeeded));
                                        }
                                    }
                                }
                            }

                            AppLog.Info(string.Format("all-in-one download - fileNeeded: {0}", fileNeeded));
                            if (fileNeeded)
                            {
                                Invoke(new MethodInvoker(() =>
                                {
                                    // Yes downloads now, No records the version as ignored, and
                                    // Cancel records nothing, so the question comes up again on
                                    // the next check.
                                    string message = "The latest All-In-One update project was not found in your update projects folder.  Would you like to download the latest available version?\r\n\r\n" +
                                        "Note: You may have saved it elsewhere on your system.  If that is the case simply click 'No'\r\n\r\n" +
                                        "If you just want to postpone the download untill later, click 'Cancel'";
                                    var result = MessageBox.Show(this, message, "New All-In-One available",
                                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                                    if (DialogResult.Yes == result)
                                    {
                                        string tempFile = Path.Combine(Path.GetTempPath(), filename);
                                        AppLog.Info("all-in-one download - tempfile: " + tempFile);
                                        // The download runs inside the Invoke call, on the UI
                                        // thread, so the window does not respond until it
                                        // finishes.
                                        HttpGet httpGet = new HttpGet();
                                        httpGet.Do(url);
                                        AppLog.Info(string.Format("all-in-one download - downloaded {0} bytes", httpGet.Content.Length));
                                        string downloadedMd5;
                                        using (var md5 = MD5.Create())
                                        {
                                            downloadedMd5 = BitConverter.ToString(md5.ComputeHash(httpGet.ContentBytes)).Replace("-", "");
                                        }
                                        // A download whose MD5 differs from the release entry is
                                        // dropped without writing any file, and the version stays
                                        // unrecorded.
                                        if (!downloadedMd5.Equals(remoteMd5, StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            AppLog.Info("all-in-one download - md5 mismatch, download discarded: " + downloadedMd5);
                                        }
                                        else
                                        {
                                            // The verified bytes go to the temp folder first and
                                            // are moved only after the user picks a destination.
                                            File.WriteAllBytes(tempFile, httpGet.ContentBytes);

                                            SaveFileDialog saveFileDialog = new SaveFileDialog();
                                            saveFileDialog.InitialDirectory = Constants.UPDATE_PROJECTS_FOLDER;
                                            saveFileDialog.FileName = filename;
                                            if (DialogResult.OK == saveFileDialog.ShowDialog(this))
                                            {
                                                // Any existing file at the chosen path is deleted
                                                // first, because File.Move fails when the
                                                // destination exists.
                                                File.Delete(saveFileDialog.FileName);
                                                File.Move(tempFile, saveFileDialog.FileName);
                                                fileNeeded = false;
                                            }
                                        }
                                    }
                                    else if (DialogResult.No == result)
                                    {
                                        fileNeeded = false;
                                    }
                                    // The version is recorded only after a No or a completed save;
                                    // a cancelled save dialog or a failed download leaves
                                    // fileNeeded true, so the offer repeats next time.
                                    if (DialogResult.Cancel != result && !fileNeeded)
                                    {
                                        regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JniorSupportTool", true);
                                        if (regKey == null)
                                        {
                                            regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JniorSupportTool");
                                        }
                                        if (regKey != null)
                                        {
                                            regKey.SetValue("IgnoreRemoteVersion", versionString);
                                        }
                                    }
                                }));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the check is written only to the console; the user sees
                    // nothing.
                    Console.WriteLine(e.ToString());
                }
            });

            Thread thread = new Thread(ts);
            // A background thread does not keep the process alive, so closing the window ends a
            // check still in progress.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <param name="productName">Name of the product.  Used to create the directory for storing the download.</param>
        /// <param name="remoteMd5">md5 string for the file.  If the md5 for the local copy matches the remoteMd5 then we don't download it again</param>
        /// <param name="fileName">Filename that is downloaded.  Used to create the path to store and also to create the URL for the download.</param>
        /// <returns>Returns the path to the download, if download failed then return null</returns>
        private string DownloadRelasedFile(string productName, string remoteMd5, string fileName)
        {
            // Each product gets its own folder under Downloads in the application folder; Create
            // does nothing when the folder already exists.
            DirectoryInfo di = new DirectoryInfo(Constants.APPLICATION_FOLDER + "\\Downloads\\" + productName);
            di.Create();
            string localPath = Path.Combine(di.FullName, fileName);
            // The local file is named after the last path segment of fileName, while the request
            // uses the full fileName; "tools/setup.exe" is saved as "setup.exe".
            if (fileName.Contains("/"))
            {
                localPath = Path.Combine(di.FullName, fileName.Substring(fileName.LastIndexOf("/") + 1));
            }
            bool alreadyDownloaded = false;
            // An existing local file whose MD5 matches is reused without downloading again.
            if (File.Exists(localPath))
            {
                using (var md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead(localPath))
                    {
                        byte[] hash = md5.ComputeHash(stream);
                        string md5String = BitConverter.ToString(hash).Replace("-", "");
                        Console.WriteLine(fileName + "   " + md5String + "   " + remoteMd5);
                        if (md5String.Equals(remoteMd5, StringComparison.CurrentCultureIgnoreCase))
                        {
                            alreadyDownloaded = true;
                        }
                    }
                }
            }
            if (!alreadyDownloaded)
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ReleasedFiles.GetReleasesUrl("http://home.vendor.example/releases/public/") + fileName);
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (BinaryReader reader = new BinaryReader(stream))
                            {
                                // The response is copied in 4 KB chunks until Read returns 0 at
                                // the end of the stream.
                                byte[] buffer = new byte[0x1000]; // 4 KB                                                 
                                using (FileStream fs = new FileStream(localPath, FileMode.Create, FileAccess.Write))
                                {
                                    using (BinaryWriter writer = new BinaryWriter(fs))
                                    {
                                        int count = 0;
                                        while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
                                        {
                                            writer.Write(buffer, 0, count);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The written file is checked against the expected MD5; on mismatch it is
                    // deleted and null is returned instead of the path.
                    if (!FileMatchesMd5(localPath, remoteMd5))
                    {
                        Console.WriteLine(fileName + " md5 does not match " + remoteMd5);
                        File.Delete(localPath);
                        localPath = null;
                    }
                }
                catch (Exception e)
                {
                    // Any request or write failure is logged to the console and also yields null.
                    Console.WriteLine(e.ToString());
                    localPath = null;
                }
            }

            return localPath;
        }

        private static bool FileMatchesMd5(string path, string expectedMd5)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(path))
                {
                    // Hashes the whole file and formats it as dash-free upper-case hex, matched
                    // against the expected value ignoring case.
                    string md5String = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
                    return md5String.Equals(expectedMd5, StringComparison.CurrentCultureIgnoreCase);
                }
            }
        }

        private void releaseNotesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the release notes document with the system's default handler; a failure is
                // only logged to the console.
                System.Diagnostics.Process.Start("http://www.vendor.example/downloads/documentation/JNIOR_Support_Tool_Release_Notes.pdf");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        private void installToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // _supportToolUpdate is set only once the update check has found a newer version;
                // before that the indexer throws on null and the catch logs it to the console.
                string name = (string)_supportToolUpdate["Name"];
                string version = (string)_supportToolUpdate["Version"];
                string md5 = (string)_supportToolUpdate["MD5"];
                string fileName = (string)_supportToolUpdate["FileName"];
                string releaseDate = (string)_supportToolUpdate["ReleaseDate"];

                // Downloads into the product's download folder, or reuses a copy whose MD5
                // matches; a null path means the download failed or did not match, and nothing
                // further happens.
                string path = DownloadRelasedFile(name, md5, fileName);
                if (path != null)
                {
                    System.Diagnostics.Process.Start("explorer.exe", path);
                    // After Explorer is started on the downloaded file, the tool exits;
                    // Application.Exit still raises FormClosing, so the save and confirmation
                    // steps run.
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Set by both manual check menu items; while true, the update check reports "latest
        /// version" and ignores the don't-remind setting.
        /// </summary>
        private bool _manualQuery = false;
        private void checkForUpdatesNowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _manualQuery = true;
            CheckReleasedFilesForUpdate();
        }

        private void showUploadTabToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddUploadTab();
        }

        private void AddUploadTab()
        {
            // The page is keyed by Name "Upload", which is also its caption, so repeated requests
            // select the existing page instead of adding another.
            if (!tabControl1.Controls.ContainsKey("Upload"))
            {
                UploadTab uploadTab = new UploadTab();
                uploadTab.Dock = DockStyle.Fill;
                TabPage uploadTabPage = new TabPage("Upload");
                uploadTabPage.Controls.Add(uploadTab);
                uploadTabPage.Location = new System.Drawing.Point(4, 22);
                uploadTabPage.Name = uploadTabPage.Text;
                uploadTabPage.Size = new System.Drawing.Size(915, 426);
                uploadTabPage.TabIndex = 4;
                uploadTabPage.UseVisualStyleBackColor = true;
                tabControl1.Controls.Add(uploadTabPage);
                tabControl1.SelectedTab = uploadTabPage;
            }
            else
            {
                // Find with false searches only the tab control's direct children, which are the
                // pages.
                var controls = tabControl1.Controls.Find("Upload", false);
                if (controls != null)
                    tabControl1.SelectedTab = (TabPage)controls[0];
            }
        }

        private void usePuttyAsDefaultTerminalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already toggled the item, so its Checked value is the new
            // preference to store.
            ToolStripMenuItem tsm = (ToolStripMenuItem)sender;
            Configuration.SetUsePuttyAsDefault(tsm.Checked);
        }

        private void visitEVRARIAWebSiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the product web site in the default browser.
            System.Diagnostics.Process.Start("https://product.example");
        }

        private void checkForUpdatesToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Same as the Options menu's manual check: marks the query as manual and starts the
            // background check.
            _manualQuery = true;
            CheckReleasedFilesForUpdate();
        }

        private void subscribeForNotificationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the notification subscription page in the default browser.
            System.Diagnostics.Process.Start("https://product.example/subscribe/");
        }

        #endregion
    }
}
