namespace JniorSupportTool
{
    partial class JniorSupportMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JniorSupportMain));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.standardViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cinemaViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.macroExecutionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commandLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.advancedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hexStringSenderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.uploadFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showUploadTabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForUpdatesNowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.setSimultaneousUpdateCountToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setTimeOffsetAllowanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openDefaultDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.usePuttyAsDefaultTerminalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabContextDropDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.updateAvailableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.installToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.releaseNotesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.snapshotTab1 = new JniorSupportTool.SnapShot.SnapshotTab();
            this.tabLogs = new System.Windows.Forms.TabPage();
            this.logAggregatorUI1 = new LogAggregator.LogAggregatorUI();
            this.tabUpdate = new System.Windows.Forms.TabPage();
            this.loaderUI1 = new LoaderUI();
            this.tabMacro = new System.Windows.Forms.TabPage();
            this.macroControl1 = new MacroControl();
            this.tabDevices = new System.Windows.Forms.TabPage();
            this.deviceControl1 = new DeviceControl();
            this.tabBeacon = new System.Windows.Forms.TabPage();
            this.beaconUI = new JniorSupportTool.BeaconUI.BeaconUI();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpRegistryEditor = new System.Windows.Forms.TabPage();
            this.registryEditorParentTab1 = new JniorSupportTool.RegistryEditor.RegistryEditorParentTab();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.visitEVRARIAWebSiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForUpdatesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.subscribeForNotificationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabLogs.SuspendLayout();
            this.tabUpdate.SuspendLayout();
            this.tabMacro.SuspendLayout();
            this.tabDevices.SuspendLayout();
            this.tabBeacon.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tpRegistryEditor.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.optionsToolStripMenuItem1,
            this.tabContextDropDownToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.updateAvailableToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(923, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.DropDownItemClicked);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            this.fileToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.DropDownItemClicked);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(92, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.standardViewToolStripMenuItem,
            this.cinemaViewToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            this.viewToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.DropDownItemClicked);
            // 
            // standardViewToolStripMenuItem
            // 
            this.standardViewToolStripMenuItem.Name = "standardViewToolStripMenuItem";
            this.standardViewToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.standardViewToolStripMenuItem.Text = "Standard View";
            this.standardViewToolStripMenuItem.Click += new System.EventHandler(this.standardViewToolStripMenuItem_Click);
            // 
            // cinemaViewToolStripMenuItem
            // 
            this.cinemaViewToolStripMenuItem.Checked = true;
            this.cinemaViewToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cinemaViewToolStripMenuItem.Name = "cinemaViewToolStripMenuItem";
            this.cinemaViewToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.cinemaViewToolStripMenuItem.Text = "Cinema View";
            this.cinemaViewToolStripMenuItem.Click += new System.EventHandler(this.cinemaViewToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.macroExecutionToolStripMenuItem,
            this.commandLineToolStripMenuItem,
            this.advancedToolStripMenuItem,
            this.toolStripMenuItem1,
            this.uploadFileToolStripMenuItem,
            this.showUploadTabToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.toolsToolStripMenuItem.Text = "Tools";
            this.toolsToolStripMenuItem.DropDownOpening += new System.EventHandler(this.toolsToolStripMenuItem_DropDownOpening);
            this.toolsToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.DropDownItemClicked);
            // 
            // macroExecutionToolStripMenuItem
            // 
            this.macroExecutionToolStripMenuItem.Name = "macroExecutionToolStripMenuItem";
            this.macroExecutionToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.macroExecutionToolStripMenuItem.Text = "Macro Execution";
            this.macroExecutionToolStripMenuItem.Click += new System.EventHandler(this.macroExecutionToolStripMenuItem_Click);
            // 
            // commandLineToolStripMenuItem
            // 
            this.commandLineToolStripMenuItem.Name = "commandLineToolStripMenuItem";
            this.commandLineToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.commandLineToolStripMenuItem.Text = "Command Line";
            this.commandLineToolStripMenuItem.Click += new System.EventHandler(this.commandLineToolStripMenuItem_Click);
            // 
            // advancedToolStripMenuItem
            // 
            this.advancedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.hexStringSenderToolStripMenuItem});
            this.advancedToolStripMenuItem.Name = "advancedToolStripMenuItem";
            this.advancedToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.advancedToolStripMenuItem.Text = "Advanced";
            // 
            // hexStringSenderToolStripMenuItem
            // 
            this.hexStringSenderToolStripMenuItem.Name = "hexStringSenderToolStripMenuItem";
            this.hexStringSenderToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            this.hexStringSenderToolStripMenuItem.Text = "Hex String Sender";
            this.hexStringSenderToolStripMenuItem.Click += new System.EventHandler(this.hexStringSenderToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(177, 6);
            // 
            // uploadFileToolStripMenuItem
            // 
            this.uploadFileToolStripMenuItem.Name = "uploadFileToolStripMenuItem";
            this.uploadFileToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.uploadFileToolStripMenuItem.Text = "Upload File";
            this.uploadFileToolStripMenuItem.Click += new System.EventHandler(this.uploadFileToolStripMenuItem_Click);
            // 
            // showUploadTabToolStripMenuItem
            // 
            this.showUploadTabToolStripMenuItem.Name = "showUploadTabToolStripMenuItem";
            this.showUploadTabToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.showUploadTabToolStripMenuItem.Text = "Show Upload Tab";
            this.showUploadTabToolStripMenuItem.Visible = false;
            this.showUploadTabToolStripMenuItem.Click += new System.EventHandler(this.showUploadTabToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem1
            // 
            this.optionsToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkForUpdatesToolStripMenuItem,
            this.checkForUpdatesNowToolStripMenuItem,
            this.toolStripMenuItem3,
            this.setSimultaneousUpdateCountToolStripMenuItem,
            this.setTimeOffsetAllowanceToolStripMenuItem,
            this.toolStripMenuItem4,
            this.optionsToolStripMenuItem,
            this.openDefaultDirectoryToolStripMenuItem,
            this.toolStripMenuItem5,
            this.usePuttyAsDefaultTerminalToolStripMenuItem});
            this.optionsToolStripMenuItem1.Name = "optionsToolStripMenuItem1";
            this.optionsToolStripMenuItem1.Size = new System.Drawing.Size(61, 20);
            this.optionsToolStripMenuItem1.Text = "Options";
            this.optionsToolStripMenuItem1.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.DropDownItemClicked);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.CheckOnClick = true;
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Check For Updates";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // checkForUpdatesNowToolStripMenuItem
            // 
            this.checkForUpdatesNowToolStripMenuItem.Name = "checkForUpdatesNowToolStripMenuItem";
            this.checkForUpdatesNowToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.checkForUpdatesNowToolStripMenuItem.Text = "Check For Updates Now";
            this.checkForUpdatesNowToolStripMenuItem.Visible = false;
            this.checkForUpdatesNowToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesNowToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(239, 6);
            // 
            // setSimultaneousUpdateCountToolStripMenuItem
            // 
            this.setSimultaneousUpdateCountToolStripMenuItem.Name = "setSimultaneousUpdateCountToolStripMenuItem";
            this.setSimultaneousUpdateCountToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.setSimultaneousUpdateCountToolStripMenuItem.Text = "Set Simultaneous Update Count";
            this.setSimultaneousUpdateCountToolStripMenuItem.Click += new System.EventHandler(this.setSimultaneousUpdateCountToolStripMenuItem_Click);
            // 
            // setTimeOffsetAllowanceToolStripMenuItem
            // 
            this.setTimeOffsetAllowanceToolStripMenuItem.Name = "setTimeOffsetAllowanceToolStripMenuItem";
            this.setTimeOffsetAllowanceToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.setTimeOffsetAllowanceToolStripMenuItem.Text = "Set Time Offset Allowance";
            this.setTimeOffsetAllowanceToolStripMenuItem.Click += new System.EventHandler(this.setTimeOffsetAllowanceToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(239, 6);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.optionsToolStripMenuItem.Text = "Set Default Directory";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // openDefaultDirectoryToolStripMenuItem
            // 
            this.openDefaultDirectoryToolStripMenuItem.Name = "openDefaultDirectoryToolStripMenuItem";
            this.openDefaultDirectoryToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.openDefaultDirectoryToolStripMenuItem.Text = "Open Default Directory";
            this.openDefaultDirectoryToolStripMenuItem.Click += new System.EventHandler(this.openDefaultDirectoryToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(239, 6);
            // 
            // usePuttyAsDefaultTerminalToolStripMenuItem
            // 
            this.usePuttyAsDefaultTerminalToolStripMenuItem.CheckOnClick = true;
            this.usePuttyAsDefaultTerminalToolStripMenuItem.Name = "usePuttyAsDefaultTerminalToolStripMenuItem";
            this.usePuttyAsDefaultTerminalToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.usePuttyAsDefaultTerminalToolStripMenuItem.Text = "Use Putty as default Terminal";
            this.usePuttyAsDefaultTerminalToolStripMenuItem.Click += new System.EventHandler(this.usePuttyAsDefaultTerminalToolStripMenuItem_Click);
            // 
            // tabContextDropDownToolStripMenuItem
            // 
            this.tabContextDropDownToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabContextDropDownToolStripMenuItem.Name = "tabContextDropDownToolStripMenuItem";
            this.tabContextDropDownToolStripMenuItem.Size = new System.Drawing.Size(145, 20);
            this.tabContextDropDownToolStripMenuItem.Text = "TabContextDropDown";
            this.tabContextDropDownToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.DropDownItemClicked);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.visitEVRARIAWebSiteToolStripMenuItem,
            this.checkForUpdatesToolStripMenuItem1,
            this.subscribeForNotificationsToolStripMenuItem,
            this.toolStripMenuItem6,
            this.aboutToolStripMenuItem1});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem1
            // 
            this.aboutToolStripMenuItem1.Name = "aboutToolStripMenuItem1";
            this.aboutToolStripMenuItem1.Size = new System.Drawing.Size(214, 22);
            this.aboutToolStripMenuItem1.Text = "About";
            this.aboutToolStripMenuItem1.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // updateAvailableToolStripMenuItem
            // 
            this.updateAvailableToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.installToolStripMenuItem,
            this.releaseNotesToolStripMenuItem});
            this.updateAvailableToolStripMenuItem.Name = "updateAvailableToolStripMenuItem";
            this.updateAvailableToolStripMenuItem.Size = new System.Drawing.Size(108, 20);
            this.updateAvailableToolStripMenuItem.Text = "Update Available";
            this.updateAvailableToolStripMenuItem.Visible = false;
            // 
            // installToolStripMenuItem
            // 
            this.installToolStripMenuItem.Name = "installToolStripMenuItem";
            this.installToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.installToolStripMenuItem.Text = "Install";
            this.installToolStripMenuItem.Click += new System.EventHandler(this.installToolStripMenuItem_Click);
            // 
            // releaseNotesToolStripMenuItem
            // 
            this.releaseNotesToolStripMenuItem.Name = "releaseNotesToolStripMenuItem";
            this.releaseNotesToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.releaseNotesToolStripMenuItem.Text = "Release Notes";
            this.releaseNotesToolStripMenuItem.Click += new System.EventHandler(this.releaseNotesToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(153, 6);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.snapshotTab1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(915, 426);
            this.tabPage1.TabIndex = 10;
            this.tabPage1.Text = "Snapshot";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // snapshotTab1
            // 
            this.snapshotTab1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.snapshotTab1.Location = new System.Drawing.Point(3, 3);
            this.snapshotTab1.Name = "snapshotTab1";
            this.snapshotTab1.Size = new System.Drawing.Size(909, 420);
            this.snapshotTab1.TabIndex = 0;
            // 
            // tabLogs
            // 
            this.tabLogs.Controls.Add(this.logAggregatorUI1);
            this.tabLogs.Location = new System.Drawing.Point(4, 22);
            this.tabLogs.Name = "tabLogs";
            this.tabLogs.Size = new System.Drawing.Size(915, 426);
            this.tabLogs.TabIndex = 2;
            this.tabLogs.Text = "Logs";
            this.tabLogs.UseVisualStyleBackColor = true;
            // 
            // logAggregatorUI1
            // 
            this.logAggregatorUI1.ApplyFilter = false;
            this.logAggregatorUI1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logAggregatorUI1.Location = new System.Drawing.Point(0, 0);
            this.logAggregatorUI1.Margin = new System.Windows.Forms.Padding(4);
            this.logAggregatorUI1.Name = "logAggregatorUI1";
            this.logAggregatorUI1.Size = new System.Drawing.Size(915, 426);
            this.logAggregatorUI1.TabIndex = 0;
            // 
            // tabUpdate
            // 
            this.tabUpdate.Controls.Add(this.loaderUI1);
            this.tabUpdate.Location = new System.Drawing.Point(4, 22);
            this.tabUpdate.Name = "tabUpdate";
            this.tabUpdate.Size = new System.Drawing.Size(915, 426);
            this.tabUpdate.TabIndex = 5;
            this.tabUpdate.Text = "Update";
            this.tabUpdate.UseVisualStyleBackColor = true;
            // 
            // loaderUI1
            // 
            this.loaderUI1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.loaderUI1.Location = new System.Drawing.Point(0, 0);
            this.loaderUI1.Margin = new System.Windows.Forms.Padding(4);
            this.loaderUI1.Name = "loaderUI1";
            this.loaderUI1.Size = new System.Drawing.Size(915, 426);
            this.loaderUI1.TabIndex = 0;
            // 
            // tabMacro
            // 
            this.tabMacro.Controls.Add(this.macroControl1);
            this.tabMacro.Location = new System.Drawing.Point(4, 22);
            this.tabMacro.Name = "tabMacro";
            this.tabMacro.Size = new System.Drawing.Size(915, 426);
            this.tabMacro.TabIndex = 3;
            this.tabMacro.Text = "Macro";
            this.tabMacro.UseVisualStyleBackColor = true;
            // 
            // macroControl1
            // 
            this.macroControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.macroControl1.FileChanged = false;
            this.macroControl1.Location = new System.Drawing.Point(0, 0);
            this.macroControl1.Margin = new System.Windows.Forms.Padding(4);
            this.macroControl1.Name = "macroControl1";
            this.macroControl1.Size = new System.Drawing.Size(915, 426);
            this.macroControl1.TabIndex = 0;
            // 
            // tabDevices
            // 
            this.tabDevices.Controls.Add(this.deviceControl1);
            this.tabDevices.Location = new System.Drawing.Point(4, 22);
            this.tabDevices.Name = "tabDevices";
            this.tabDevices.Size = new System.Drawing.Size(915, 426);
            this.tabDevices.TabIndex = 4;
            this.tabDevices.Text = "Devices";
            this.tabDevices.UseVisualStyleBackColor = true;
            // 
            // deviceControl1
            // 
            this.deviceControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceControl1.FileChanged = false;
            this.deviceControl1.Location = new System.Drawing.Point(0, 0);
            this.deviceControl1.Margin = new System.Windows.Forms.Padding(4);
            this.deviceControl1.Name = "deviceControl1";
            this.deviceControl1.Size = new System.Drawing.Size(915, 426);
            this.deviceControl1.TabIndex = 0;
            // 
            // tabBeacon
            // 
            this.tabBeacon.Controls.Add(this.beaconUI);
            this.tabBeacon.Location = new System.Drawing.Point(4, 22);
            this.tabBeacon.Name = "tabBeacon";
            this.tabBeacon.Padding = new System.Windows.Forms.Padding(3);
            this.tabBeacon.Size = new System.Drawing.Size(915, 426);
            this.tabBeacon.TabIndex = 0;
            this.tabBeacon.Text = "Beacon";
            this.tabBeacon.UseVisualStyleBackColor = true;
            // 
            // beaconUI
            // 
            this.beaconUI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.beaconUI.Location = new System.Drawing.Point(3, 3);
            this.beaconUI.Margin = new System.Windows.Forms.Padding(4);
            this.beaconUI.Name = "beaconUI";
            this.beaconUI.ShowGroups = false;
            this.beaconUI.Size = new System.Drawing.Size(909, 420);
            this.beaconUI.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabBeacon);
            this.tabControl1.Controls.Add(this.tabDevices);
            this.tabControl1.Controls.Add(this.tabMacro);
            this.tabControl1.Controls.Add(this.tabUpdate);
            this.tabControl1.Controls.Add(this.tpRegistryEditor);
            this.tabControl1.Controls.Add(this.tabLogs);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 24);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(923, 452);
            this.tabControl1.TabIndex = 5;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tpRegistryEditor
            // 
            this.tpRegistryEditor.Controls.Add(this.registryEditorParentTab1);
            this.tpRegistryEditor.Location = new System.Drawing.Point(4, 22);
            this.tpRegistryEditor.Name = "tpRegistryEditor";
            this.tpRegistryEditor.Padding = new System.Windows.Forms.Padding(3);
            this.tpRegistryEditor.Size = new System.Drawing.Size(915, 426);
            this.tpRegistryEditor.TabIndex = 11;
            this.tpRegistryEditor.Text = "Registry Editor";
            this.tpRegistryEditor.UseVisualStyleBackColor = true;
            // 
            // registryEditorParentTab1
            // 
            this.registryEditorParentTab1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.registryEditorParentTab1.Location = new System.Drawing.Point(3, 3);
            this.registryEditorParentTab1.Name = "registryEditorParentTab1";
            this.registryEditorParentTab1.Size = new System.Drawing.Size(909, 420);
            this.registryEditorParentTab1.TabIndex = 0;
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(211, 6);
            // 
            // visitEVRARIAWebSiteToolStripMenuItem
            // 
            this.visitEVRARIAWebSiteToolStripMenuItem.Name = "visitEVRARIAWebSiteToolStripMenuItem";
            this.visitEVRARIAWebSiteToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.visitEVRARIAWebSiteToolStripMenuItem.Text = "Visit Vendorco Web Site";
            this.visitEVRARIAWebSiteToolStripMenuItem.Click += new System.EventHandler(this.visitEVRARIAWebSiteToolStripMenuItem_Click);
            // 
            // checkForUpdatesToolStripMenuItem1
            // 
            this.checkForUpdatesToolStripMenuItem1.Name = "checkForUpdatesToolStripMenuItem1";
            this.checkForUpdatesToolStripMenuItem1.Size = new System.Drawing.Size(214, 22);
            this.checkForUpdatesToolStripMenuItem1.Text = "Check for Updates";
            this.checkForUpdatesToolStripMenuItem1.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem1_Click);
            // 
            // subscribeForNotificationsToolStripMenuItem
            // 
            this.subscribeForNotificationsToolStripMenuItem.Name = "subscribeForNotificationsToolStripMenuItem";
            this.subscribeForNotificationsToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.subscribeForNotificationsToolStripMenuItem.Text = "Subscribe for Notifications";
            this.subscribeForNotificationsToolStripMenuItem.Click += new System.EventHandler(this.subscribeForNotificationsToolStripMenuItem_Click);
            // 
            // JniorSupportMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(923, 476);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "JniorSupportMain";
            this.Text = "JNIOR Support Tool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.JNIORSupportMain_FormClosing);
            this.Load += new System.EventHandler(this.JNIORSupportMain_Load);
            this.Shown += new System.EventHandler(this.JNIORSupportMain_Shown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabLogs.ResumeLayout(false);
            this.tabUpdate.ResumeLayout(false);
            this.tabMacro.ResumeLayout(false);
            this.tabDevices.ResumeLayout(false);
            this.tabBeacon.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tpRegistryEditor.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem standardViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cinemaViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem macroExecutionToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem uploadFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem commandLineToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setSimultaneousUpdateCountToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setTimeOffsetAllowanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openDefaultDirectoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tabContextDropDownToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem advancedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hexStringSenderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateAvailableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem installToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem releaseNotesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesNowToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem showUploadTabToolStripMenuItem;
        private System.Windows.Forms.TabPage tabPage1;
        private JniorSupportTool.SnapShot.SnapshotTab snapshotTab1;
        private System.Windows.Forms.TabPage tabLogs;
        private LogAggregator.LogAggregatorUI logAggregatorUI1;
        private System.Windows.Forms.TabPage tabUpdate;
        private LoaderUI loaderUI1;
        private System.Windows.Forms.TabPage tabMacro;
        private MacroControl macroControl1;
        private System.Windows.Forms.TabPage tabDevices;
        private DeviceControl deviceControl1;
        private System.Windows.Forms.TabPage tabBeacon;
        private JniorSupportTool.BeaconUI.BeaconUI beaconUI;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tpRegistryEditor;
        private JniorSupportTool.RegistryEditor.RegistryEditorParentTab registryEditorParentTab1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem usePuttyAsDefaultTerminalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem visitEVRARIAWebSiteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem subscribeForNotificationsToolStripMenuItem;
    }
}
