namespace JniorSupportTool.SnapShot
{
    partial class SnapshotTab
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SnapshotTab));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tvaSnapshots = new Aga.Controls.Tree.TreeViewAdv();
            this.tcName = new Aga.Controls.Tree.TreeColumn();
            this.tcDate = new Aga.Controls.Tree.TreeColumn();
            this.tcSize = new Aga.Controls.Tree.TreeColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeSnapshotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameSnapshotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showInFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ntbName = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.ntbDate = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.ntbSize = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.rtfLog = new System.Windows.Forms.RichTextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblCurrentJnior = new System.Windows.Forms.Label();
            this.linkTakeBackup = new System.Windows.Forms.LinkLabel();
            this.linkCancel = new System.Windows.Forms.LinkLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.linkTakeSnapshot = new System.Windows.Forms.LinkLabel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbTakeSnapshot = new System.Windows.Forms.ToolStripButton();
            this.tsddbFilter = new System.Windows.Forms.ToolStripDropDownButton();
            this.allToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logsloglogbakToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.jniorINIflashjnioriniToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.otherToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbTakeBackup = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbCancel = new System.Windows.Forms.ToolStripButton();
            this.tslCurrentJnior = new System.Windows.Forms.ToolStripLabel();
            this.convertOldSnapshotsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 86);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tvaSnapshots);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.rtfLog);
            this.splitContainer1.Panel2.Controls.Add(this.progressBar1);
            this.splitContainer1.Size = new System.Drawing.Size(979, 314);
            this.splitContainer1.SplitterDistance = 560;
            this.splitContainer1.TabIndex = 0;
            // 
            // tvaSnapshots
            // 
            this.tvaSnapshots.BackColor = System.Drawing.SystemColors.Window;
            this.tvaSnapshots.Columns.Add(this.tcName);
            this.tvaSnapshots.Columns.Add(this.tcDate);
            this.tvaSnapshots.Columns.Add(this.tcSize);
            this.tvaSnapshots.ContextMenuStrip = this.contextMenuStrip1;
            this.tvaSnapshots.DefaultToolTipProvider = null;
            this.tvaSnapshots.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvaSnapshots.DragDropMarkColor = System.Drawing.Color.Black;
            this.tvaSnapshots.FirstVisibleRow = 0;
            this.tvaSnapshots.FullRowSelect = true;
            this.tvaSnapshots.LineColor = System.Drawing.SystemColors.ControlDark;
            this.tvaSnapshots.Location = new System.Drawing.Point(0, 0);
            this.tvaSnapshots.Model = null;
            this.tvaSnapshots.Name = "tvaSnapshots";
            this.tvaSnapshots.NodeControls.Add(this.ntbName);
            this.tvaSnapshots.NodeControls.Add(this.ntbDate);
            this.tvaSnapshots.NodeControls.Add(this.ntbSize);
            this.tvaSnapshots.SelectedNode = null;
            this.tvaSnapshots.ShowNodeToolTips = true;
            this.tvaSnapshots.Size = new System.Drawing.Size(560, 314);
            this.tvaSnapshots.TabIndex = 21;
            this.tvaSnapshots.UseColumns = true;
            this.tvaSnapshots.NodeMouseDoubleClick += new System.EventHandler<Aga.Controls.Tree.TreeNodeAdvMouseEventArgs>(this.tvaSnapshots_NodeMouseDoubleClick);
            this.tvaSnapshots.ColumnClicked += new System.EventHandler<Aga.Controls.Tree.TreeColumnEventArgs>(this.tvaSnapshots_ColumnClicked);
            this.tvaSnapshots.Expanding += new System.EventHandler<Aga.Controls.Tree.TreeViewAdvEventArgs>(this.tvaSnapshots_Expanding);
            this.tvaSnapshots.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvaSnapshots_MouseDown);
            this.tvaSnapshots.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tvaSnapshots_MouseMove);
            this.tvaSnapshots.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvaSnapshots_MouseUp);
            // 
            // tcName
            // 
            this.tcName.Header = "Name";
            this.tcName.Sortable = true;
            this.tcName.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.tcName.TooltipText = null;
            this.tcName.Width = 300;
            // 
            // tcDate
            // 
            this.tcDate.Header = "Date";
            this.tcDate.Sortable = true;
            this.tcDate.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcDate.TooltipText = null;
            this.tcDate.Width = 150;
            // 
            // tcSize
            // 
            this.tcSize.Header = "Size (KB)";
            this.tcSize.Sortable = true;
            this.tcSize.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tcSize.TooltipText = null;
            this.tcSize.Width = 100;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeSnapshotToolStripMenuItem,
            this.renameSnapshotToolStripMenuItem,
            this.showInFolderToolStripMenuItem,
            this.convertOldSnapshotsToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(196, 114);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // removeSnapshotToolStripMenuItem
            // 
            this.removeSnapshotToolStripMenuItem.Name = "removeSnapshotToolStripMenuItem";
            this.removeSnapshotToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.removeSnapshotToolStripMenuItem.Text = "Remove Snapshot";
            this.removeSnapshotToolStripMenuItem.Click += new System.EventHandler(this.removeSnapshotToolStripMenuItem_Click);
            // 
            // renameSnapshotToolStripMenuItem
            // 
            this.renameSnapshotToolStripMenuItem.Name = "renameSnapshotToolStripMenuItem";
            this.renameSnapshotToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.renameSnapshotToolStripMenuItem.Text = "Rename Snapshot";
            this.renameSnapshotToolStripMenuItem.Click += new System.EventHandler(this.renameSnapshotToolStripMenuItem_Click);
            // 
            // showInFolderToolStripMenuItem
            // 
            this.showInFolderToolStripMenuItem.Name = "showInFolderToolStripMenuItem";
            this.showInFolderToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.showInFolderToolStripMenuItem.Text = "Show In Folder";
            this.showInFolderToolStripMenuItem.Click += new System.EventHandler(this.showInFolderToolStripMenuItem_Click);
            // 
            // ntbName
            // 
            this.ntbName.DataPropertyName = "Text";
            this.ntbName.IncrementalSearchEnabled = true;
            this.ntbName.LeftMargin = 3;
            this.ntbName.ParentColumn = this.tcName;
            this.ntbName.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // ntbDate
            // 
            this.ntbDate.DataPropertyName = "Date";
            this.ntbDate.IncrementalSearchEnabled = true;
            this.ntbDate.LeftMargin = 3;
            this.ntbDate.ParentColumn = this.tcDate;
            // 
            // ntbSize
            // 
            this.ntbSize.DataPropertyName = "Size";
            this.ntbSize.IncrementalSearchEnabled = true;
            this.ntbSize.LeftMargin = 3;
            this.ntbSize.ParentColumn = this.tcSize;
            // 
            // rtfLog
            // 
            this.rtfLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtfLog.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rtfLog.Location = new System.Drawing.Point(0, 0);
            this.rtfLog.Name = "rtfLog";
            this.rtfLog.Size = new System.Drawing.Size(415, 303);
            this.rtfLog.TabIndex = 0;
            this.rtfLog.Text = "";
            this.rtfLog.WordWrap = false;
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 303);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(415, 11);
            this.progressBar1.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblCurrentJnior);
            this.panel1.Controls.Add(this.linkTakeBackup);
            this.panel1.Controls.Add(this.linkCancel);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.txtFilter);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.linkTakeSnapshot);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 26);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(979, 60);
            this.panel1.TabIndex = 2;
            this.panel1.Visible = false;
            // 
            // lblCurrentJnior
            // 
            this.lblCurrentJnior.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCurrentJnior.Location = new System.Drawing.Point(813, 34);
            this.lblCurrentJnior.Name = "lblCurrentJnior";
            this.lblCurrentJnior.Size = new System.Drawing.Size(163, 13);
            this.lblCurrentJnior.TabIndex = 3;
            this.lblCurrentJnior.Text = "Current Jnior:";
            this.lblCurrentJnior.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblCurrentJnior.Visible = false;
            // 
            // linkTakeBackup
            // 
            this.linkTakeBackup.AutoSize = true;
            this.linkTakeBackup.Location = new System.Drawing.Point(89, 10);
            this.linkTakeBackup.Name = "linkTakeBackup";
            this.linkTakeBackup.Size = new System.Drawing.Size(72, 13);
            this.linkTakeBackup.TabIndex = 3;
            this.linkTakeBackup.TabStop = true;
            this.linkTakeBackup.Text = "Take Backup";
            this.linkTakeBackup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkTakeBackup_LinkClicked);
            // 
            // linkCancel
            // 
            this.linkCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkCancel.AutoSize = true;
            this.linkCancel.Enabled = false;
            this.linkCancel.Location = new System.Drawing.Point(167, 10);
            this.linkCancel.Name = "linkCancel";
            this.linkCancel.Size = new System.Drawing.Size(40, 13);
            this.linkCancel.TabIndex = 8;
            this.linkCancel.TabStop = true;
            this.linkCancel.Text = "Cancel";
            this.linkCancel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkCancel_LinkClicked);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(231, 34);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(492, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Example Filters:    *.log   or   *.log.bak    or   flash/jnior.ini.  Multiple filte" +
                "rs can be separated by a comma.";
            // 
            // txtFilter
            // 
            this.txtFilter.Location = new System.Drawing.Point(38, 31);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(187, 20);
            this.txtFilter.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Filter";
            // 
            // linkTakeSnapshot
            // 
            this.linkTakeSnapshot.AutoSize = true;
            this.linkTakeSnapshot.Location = new System.Drawing.Point(3, 10);
            this.linkTakeSnapshot.Name = "linkTakeSnapshot";
            this.linkTakeSnapshot.Size = new System.Drawing.Size(80, 13);
            this.linkTakeSnapshot.TabIndex = 2;
            this.linkTakeSnapshot.TabStop = true;
            this.linkTakeSnapshot.Text = "Take Snapshot";
            this.linkTakeSnapshot.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkTakeSnapshot_LinkClicked);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbTakeSnapshot,
            this.tsddbFilter,
            this.toolStripSeparator2,
            this.tsbTakeBackup,
            this.toolStripSeparator1,
            this.tsbCancel,
            this.tslCurrentJnior});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(979, 26);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbTakeSnapshot
            // 
            this.tsbTakeSnapshot.Image = ((System.Drawing.Image)(resources.GetObject("tsbTakeSnapshot.Image")));
            this.tsbTakeSnapshot.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTakeSnapshot.Margin = new System.Windows.Forms.Padding(3);
            this.tsbTakeSnapshot.Name = "tsbTakeSnapshot";
            this.tsbTakeSnapshot.Size = new System.Drawing.Size(104, 20);
            this.tsbTakeSnapshot.Text = "Take Snapshot";
            this.tsbTakeSnapshot.Click += new System.EventHandler(this.tsbTakeSnapshot_Click);
            // 
            // tsddbFilter
            // 
            this.tsddbFilter.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.allToolStripMenuItem,
            this.logsloglogbakToolStripMenuItem,
            this.jniorINIflashjnioriniToolStripMenuItem,
            this.otherToolStripMenuItem});
            this.tsddbFilter.Image = ((System.Drawing.Image)(resources.GetObject("tsddbFilter.Image")));
            this.tsddbFilter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsddbFilter.Margin = new System.Windows.Forms.Padding(3);
            this.tsddbFilter.Name = "tsddbFilter";
            this.tsddbFilter.Size = new System.Drawing.Size(111, 20);
            this.tsddbFilter.Text = "Filter - All (*.*)";
            // 
            // allToolStripMenuItem
            // 
            this.allToolStripMenuItem.Name = "allToolStripMenuItem";
            this.allToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.allToolStripMenuItem.Text = "All (*.*)";
            this.allToolStripMenuItem.Click += new System.EventHandler(this.filterToolStripMenuItem_Click);
            // 
            // logsloglogbakToolStripMenuItem
            // 
            this.logsloglogbakToolStripMenuItem.Name = "logsloglogbakToolStripMenuItem";
            this.logsloglogbakToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.logsloglogbakToolStripMenuItem.Text = "Logs (*.log, *.log.bak)";
            this.logsloglogbakToolStripMenuItem.Click += new System.EventHandler(this.filterToolStripMenuItem_Click);
            // 
            // jniorINIflashjnioriniToolStripMenuItem
            // 
            this.jniorINIflashjnioriniToolStripMenuItem.Name = "jniorINIflashjnioriniToolStripMenuItem";
            this.jniorINIflashjnioriniToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.jniorINIflashjnioriniToolStripMenuItem.Text = "Jnior.INI (flash/jnior.ini)";
            this.jniorINIflashjnioriniToolStripMenuItem.Click += new System.EventHandler(this.filterToolStripMenuItem_Click);
            // 
            // otherToolStripMenuItem
            // 
            this.otherToolStripMenuItem.Name = "otherToolStripMenuItem";
            this.otherToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.otherToolStripMenuItem.Text = "Custom Filter...";
            this.otherToolStripMenuItem.Click += new System.EventHandler(this.filterToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 26);
            // 
            // tsbTakeBackup
            // 
            this.tsbTakeBackup.Image = ((System.Drawing.Image)(resources.GetObject("tsbTakeBackup.Image")));
            this.tsbTakeBackup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTakeBackup.Margin = new System.Windows.Forms.Padding(3);
            this.tsbTakeBackup.Name = "tsbTakeBackup";
            this.tsbTakeBackup.Size = new System.Drawing.Size(94, 20);
            this.tsbTakeBackup.Text = "Take Backup";
            this.tsbTakeBackup.Click += new System.EventHandler(this.tsbTakeBackup_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 26);
            // 
            // tsbCancel
            // 
            this.tsbCancel.Enabled = false;
            this.tsbCancel.Image = ((System.Drawing.Image)(resources.GetObject("tsbCancel.Image")));
            this.tsbCancel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbCancel.Margin = new System.Windows.Forms.Padding(3);
            this.tsbCancel.Name = "tsbCancel";
            this.tsbCancel.Size = new System.Drawing.Size(63, 20);
            this.tsbCancel.Text = "Cancel";
            this.tsbCancel.Click += new System.EventHandler(this.tsbCancel_Click);
            // 
            // tslCurrentJnior
            // 
            this.tslCurrentJnior.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tslCurrentJnior.Name = "tslCurrentJnior";
            this.tslCurrentJnior.Size = new System.Drawing.Size(75, 23);
            this.tslCurrentJnior.Text = "Current Jnior";
            this.tslCurrentJnior.Visible = false;
            // 
            // convertOldSnapshotsToolStripMenuItem
            // 
            this.convertOldSnapshotsToolStripMenuItem.Name = "convertOldSnapshotsToolStripMenuItem";
            this.convertOldSnapshotsToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.convertOldSnapshotsToolStripMenuItem.Text = "Convert Old Snapshots";
            this.convertOldSnapshotsToolStripMenuItem.Click += new System.EventHandler(this.convertOldSnapshotsToolStripMenuItem_Click);
            // 
            // SnapshotTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "SnapshotTab";
            this.Size = new System.Drawing.Size(979, 400);
            this.Load += new System.EventHandler(this.SnapshotTab_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.RichTextBox rtfLog;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel linkTakeSnapshot;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.Label label1;
        private Aga.Controls.Tree.TreeViewAdv tvaSnapshots;
        private Aga.Controls.Tree.TreeColumn tcName;
        private Aga.Controls.Tree.TreeColumn tcDate;
        private Aga.Controls.Tree.TreeColumn tcSize;
        private Aga.Controls.Tree.NodeControls.NodeTextBox ntbName;
        private Aga.Controls.Tree.NodeControls.NodeTextBox ntbDate;
        private Aga.Controls.Tree.NodeControls.NodeTextBox ntbSize;
        private ZipNodeStateIcon nsiIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem removeSnapshotToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameSnapshotToolStripMenuItem;
        private System.Windows.Forms.LinkLabel linkCancel;
        private System.Windows.Forms.ToolStripMenuItem showInFolderToolStripMenuItem;
        private System.Windows.Forms.LinkLabel linkTakeBackup;
        private System.Windows.Forms.Label lblCurrentJnior;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbTakeSnapshot;
        private System.Windows.Forms.ToolStripButton tsbTakeBackup;
        private System.Windows.Forms.ToolStripButton tsbCancel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripDropDownButton tsddbFilter;
        private System.Windows.Forms.ToolStripMenuItem allToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logsloglogbakToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem jniorINIflashjnioriniToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem otherToolStripMenuItem;
        private System.Windows.Forms.ToolStripLabel tslCurrentJnior;
        private System.Windows.Forms.ToolStripMenuItem convertOldSnapshotsToolStripMenuItem;
    }
}
