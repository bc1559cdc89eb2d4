namespace JniorSupportTool
{
   partial class LoaderUI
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

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoaderUI));
         this.timer1 = new System.Windows.Forms.Timer(this.components);
         this.panel1 = new System.Windows.Forms.Panel();
         this.label1 = new System.Windows.Forms.Label();
         this.lblCurrentProject = new System.Windows.Forms.Label();
         this.lblCurrentJnior = new System.Windows.Forms.Label();
         this.panel2 = new System.Windows.Forms.Panel();
         this.tvaSteps = new Aga.Controls.Tree.TreeViewAdv();
         this.tcStep = new Aga.Controls.Tree.TreeColumn();
         this.tcStatus = new Aga.Controls.Tree.TreeColumn();
         this.tcElapsed = new Aga.Controls.Tree.TreeColumn();
         this.tcProgress = new Aga.Controls.Tree.TreeColumn();
         this.ncbChecked = new Aga.Controls.Tree.NodeControls.NodeCheckBox();
         this.ntbText = new Aga.Controls.Tree.NodeControls.NodeTextBox();
         this.ntbStatus = new Aga.Controls.Tree.NodeControls.NodeTextBox();
         this.ntbElapsed = new Aga.Controls.Tree.NodeControls.NodeTextBox();
         this.ntbProgress = new Aga.Controls.Tree.NodeControls.NodeTextBox();
         this.splitter1 = new System.Windows.Forms.Splitter();
         this.tabControl1 = new System.Windows.Forms.TabControl();
         this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
         this.openProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.closeProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.editProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
         this.publishUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.cancelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
         this.addNewUpdateTabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStrip1 = new System.Windows.Forms.ToolStrip();
         this.tsbOpenProject = new System.Windows.Forms.ToolStripButton();
         this.tsbCloseProject = new System.Windows.Forms.ToolStripButton();
         this.tsbEditProject = new System.Windows.Forms.ToolStripButton();
         this.tsbPublish = new System.Windows.Forms.ToolStripButton();
         this.tsbCancelUpdate = new System.Windows.Forms.ToolStripButton();
         this.tslCurrentFile = new System.Windows.Forms.ToolStripLabel();
         this.panel1.SuspendLayout();
         this.panel2.SuspendLayout();
         this.contextMenuStrip1.SuspendLayout();
         this.toolStrip1.SuspendLayout();
         this.SuspendLayout();
         // 
         // timer1
         // 
         this.timer1.Interval = 1000;
         this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
         // 
         // panel1
         // 
         this.panel1.Controls.Add(this.label1);
         this.panel1.Controls.Add(this.lblCurrentProject);
         this.panel1.Controls.Add(this.lblCurrentJnior);
         this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
         this.panel1.Location = new System.Drawing.Point(0, 26);
         this.panel1.Name = "panel1";
         this.panel1.Size = new System.Drawing.Size(813, 60);
         this.panel1.TabIndex = 12;
         this.panel1.Visible = false;
         // 
         // label1
         // 
         this.label1.AutoSize = true;
         this.label1.Location = new System.Drawing.Point(3, 35);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(80, 13);
         this.label1.TabIndex = 20;
         this.label1.Text = "Current Project:";
         // 
         // lblCurrentProject
         // 
         this.lblCurrentProject.AutoSize = true;
         this.lblCurrentProject.Location = new System.Drawing.Point(89, 35);
         this.lblCurrentProject.Name = "lblCurrentProject";
         this.lblCurrentProject.Size = new System.Drawing.Size(38, 13);
         this.lblCurrentProject.TabIndex = 19;
         this.lblCurrentProject.Text = "NONE";
         // 
         // lblCurrentJnior
         // 
         this.lblCurrentJnior.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.lblCurrentJnior.AutoSize = true;
         this.lblCurrentJnior.Location = new System.Drawing.Point(580, 10);
         this.lblCurrentJnior.Name = "lblCurrentJnior";
         this.lblCurrentJnior.Size = new System.Drawing.Size(79, 13);
         this.lblCurrentJnior.TabIndex = 8;
         this.lblCurrentJnior.Text = "Current JNIOR:";
         // 
         // panel2
         // 
         this.panel2.Controls.Add(this.tvaSteps);
         this.panel2.Controls.Add(this.splitter1);
         this.panel2.Controls.Add(this.tabControl1);
         this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
         this.panel2.Location = new System.Drawing.Point(0, 86);
         this.panel2.Name = "panel2";
         this.panel2.Size = new System.Drawing.Size(813, 351);
         this.panel2.TabIndex = 13;
         // 
         // tvaSteps
         // 
         this.tvaSteps.BackColor = System.Drawing.SystemColors.Window;
         this.tvaSteps.Columns.Add(this.tcStep);
         this.tvaSteps.Columns.Add(this.tcStatus);
         this.tvaSteps.Columns.Add(this.tcElapsed);
         this.tvaSteps.Columns.Add(this.tcProgress);
         this.tvaSteps.DefaultToolTipProvider = null;
         this.tvaSteps.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tvaSteps.DragDropMarkColor = System.Drawing.Color.Black;
         this.tvaSteps.FirstVisibleRow = 0;
         this.tvaSteps.LineColor = System.Drawing.SystemColors.ControlDark;
         this.tvaSteps.Location = new System.Drawing.Point(0, 0);
         this.tvaSteps.Model = null;
         this.tvaSteps.Name = "tvaSteps";
         this.tvaSteps.NodeControls.Add(this.ncbChecked);
         this.tvaSteps.NodeControls.Add(this.ntbText);
         this.tvaSteps.NodeControls.Add(this.ntbStatus);
         this.tvaSteps.NodeControls.Add(this.ntbElapsed);
         this.tvaSteps.NodeControls.Add(this.ntbProgress);
         this.tvaSteps.SelectedNode = null;
         this.tvaSteps.ShowNodeToolTips = true;
         this.tvaSteps.Size = new System.Drawing.Size(813, 181);
         this.tvaSteps.TabIndex = 20;
         this.tvaSteps.Text = "treeViewAdv1";
         this.tvaSteps.UseColumns = true;
         // 
         // tcStep
         // 
         this.tcStep.Header = "Step";
         this.tcStep.SortOrder = System.Windows.Forms.SortOrder.None;
         this.tcStep.TooltipText = null;
         this.tcStep.Width = 500;
         // 
         // tcStatus
         // 
         this.tcStatus.Header = "Status";
         this.tcStatus.SortOrder = System.Windows.Forms.SortOrder.None;
         this.tcStatus.TooltipText = null;
         this.tcStatus.Width = 550;
         // 
         // tcElapsed
         // 
         this.tcElapsed.Header = "Elapsed";
         this.tcElapsed.SortOrder = System.Windows.Forms.SortOrder.None;
         this.tcElapsed.TooltipText = null;
         this.tcElapsed.Width = 75;
         // 
         // tcProgress
         // 
         this.tcProgress.Header = "Progress";
         this.tcProgress.SortOrder = System.Windows.Forms.SortOrder.None;
         this.tcProgress.TooltipText = null;
         this.tcProgress.Width = 75;
         // 
         // ncbChecked
         // 
         this.ncbChecked.DataPropertyName = "Checked";
         this.ncbChecked.EditEnabled = true;
         this.ncbChecked.LeftMargin = 0;
         this.ncbChecked.ParentColumn = this.tcStep;
         // 
         // ntbText
         // 
         this.ntbText.DataPropertyName = "Text";
         this.ntbText.IncrementalSearchEnabled = true;
         this.ntbText.LeftMargin = 3;
         this.ntbText.ParentColumn = this.tcStep;
         // 
         // ntbStatus
         // 
         this.ntbStatus.DataPropertyName = "Status";
         this.ntbStatus.IncrementalSearchEnabled = true;
         this.ntbStatus.LeftMargin = 3;
         this.ntbStatus.ParentColumn = this.tcStatus;
         this.ntbStatus.Trimming = System.Drawing.StringTrimming.EllipsisPath;
         // 
         // ntbElapsed
         // 
         this.ntbElapsed.DataPropertyName = "Elapsed";
         this.ntbElapsed.IncrementalSearchEnabled = true;
         this.ntbElapsed.LeftMargin = 3;
         this.ntbElapsed.ParentColumn = this.tcElapsed;
         // 
         // ntbProgress
         // 
         this.ntbProgress.DataPropertyName = "Progress";
         this.ntbProgress.IncrementalSearchEnabled = true;
         this.ntbProgress.LeftMargin = 3;
         this.ntbProgress.ParentColumn = this.tcProgress;
         // 
         // splitter1
         // 
         this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.splitter1.Location = new System.Drawing.Point(0, 181);
         this.splitter1.Name = "splitter1";
         this.splitter1.Size = new System.Drawing.Size(813, 3);
         this.splitter1.TabIndex = 26;
         this.splitter1.TabStop = false;
         // 
         // tabControl1
         // 
         this.tabControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.tabControl1.Location = new System.Drawing.Point(0, 184);
         this.tabControl1.Name = "tabControl1";
         this.tabControl1.SelectedIndex = 0;
         this.tabControl1.Size = new System.Drawing.Size(813, 167);
         this.tabControl1.TabIndex = 25;
         // 
         // contextMenuStrip1
         // 
         this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openProjectToolStripMenuItem,
            this.closeProjectToolStripMenuItem,
            this.editProjectToolStripMenuItem,
            this.toolStripMenuItem2,
            this.publishUpdateToolStripMenuItem,
            this.cancelToolStripMenuItem,
            this.toolStripMenuItem1,
            this.addNewUpdateTabToolStripMenuItem});
         this.contextMenuStrip1.Name = "contextMenuStrip1";
         this.contextMenuStrip1.Size = new System.Drawing.Size(188, 148);
         this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
         // 
         // openProjectToolStripMenuItem
         // 
         this.openProjectToolStripMenuItem.Name = "openProjectToolStripMenuItem";
         this.openProjectToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
         this.openProjectToolStripMenuItem.Text = "Open Project";
         this.openProjectToolStripMenuItem.Click += new System.EventHandler(this.openProjectToolStripMenuItem_Click);
         // 
         // closeProjectToolStripMenuItem
         // 
         this.closeProjectToolStripMenuItem.Name = "closeProjectToolStripMenuItem";
         this.closeProjectToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
         this.closeProjectToolStripMenuItem.Text = "Close Project";
         this.closeProjectToolStripMenuItem.Click += new System.EventHandler(this.closeProjectToolStripMenuItem_Click);
         // 
         // editProjectToolStripMenuItem
         // 
         this.editProjectToolStripMenuItem.Name = "editProjectToolStripMenuItem";
         this.editProjectToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
         this.editProjectToolStripMenuItem.Text = "Edit Project";
         this.editProjectToolStripMenuItem.Click += new System.EventHandler(this.editProjectToolStripMenuItem_Click);
         // 
         // toolStripMenuItem2
         // 
         this.toolStripMenuItem2.Name = "toolStripMenuItem2";
         this.toolStripMenuItem2.Size = new System.Drawing.Size(184, 6);
         // 
         // publishUpdateToolStripMenuItem
         // 
         this.publishUpdateToolStripMenuItem.Name = "publishUpdateToolStripMenuItem";
         this.publishUpdateToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
         this.publishUpdateToolStripMenuItem.Text = "Publish Update";
         this.publishUpdateToolStripMenuItem.Click += new System.EventHandler(this.publishUpdateToolStripMenuItem_Click);
         // 
         // cancelToolStripMenuItem
         // 
         this.cancelToolStripMenuItem.Name = "cancelToolStripMenuItem";
         this.cancelToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
         this.cancelToolStripMenuItem.Text = "Cancel Update";
         this.cancelToolStripMenuItem.Click += new System.EventHandler(this.cancelToolStripMenuItem_Click);
         // 
         // toolStripMenuItem1
         // 
         this.toolStripMenuItem1.Name = "toolStripMenuItem1";
         this.toolStripMenuItem1.Size = new System.Drawing.Size(184, 6);
         // 
         // addNewUpdateTabToolStripMenuItem
         // 
         this.addNewUpdateTabToolStripMenuItem.Name = "addNewUpdateTabToolStripMenuItem";
         this.addNewUpdateTabToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
         this.addNewUpdateTabToolStripMenuItem.Text = "Add New Update Tab";
         this.addNewUpdateTabToolStripMenuItem.Click += new System.EventHandler(this.addNewUpdateTabToolStripMenuItem_Click);
         // 
         // toolStrip1
         // 
         this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbOpenProject,
            this.tsbCloseProject,
            this.tsbEditProject,
            this.tsbPublish,
            this.tsbCancelUpdate,
            this.tslCurrentFile});
         this.toolStrip1.Location = new System.Drawing.Point(0, 0);
         this.toolStrip1.Name = "toolStrip1";
         this.toolStrip1.Size = new System.Drawing.Size(813, 26);
         this.toolStrip1.TabIndex = 14;
         this.toolStrip1.Text = "toolStrip1";
         // 
         // tsbOpenProject
         // 
         this.tsbOpenProject.Image = ((System.Drawing.Image)(resources.GetObject("tsbOpenProject.Image")));
         this.tsbOpenProject.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.tsbOpenProject.Margin = new System.Windows.Forms.Padding(3);
         this.tsbOpenProject.Name = "tsbOpenProject";
         this.tsbOpenProject.Size = new System.Drawing.Size(96, 20);
         this.tsbOpenProject.Text = "Open Project";
         this.tsbOpenProject.Click += new System.EventHandler(this.tsbOpenProject_Click);
         // 
         // tsbCloseProject
         // 
         this.tsbCloseProject.Enabled = false;
         this.tsbCloseProject.Image = ((System.Drawing.Image)(resources.GetObject("tsbCloseProject.Image")));
         this.tsbCloseProject.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.tsbCloseProject.Margin = new System.Windows.Forms.Padding(3);
         this.tsbCloseProject.Name = "tsbCloseProject";
         this.tsbCloseProject.Size = new System.Drawing.Size(96, 20);
         this.tsbCloseProject.Text = "Close Project";
         this.tsbCloseProject.Click += new System.EventHandler(this.tsbCloseProject_Click);
         // 
         // tsbEditProject
         // 
         this.tsbEditProject.Image = ((System.Drawing.Image)(resources.GetObject("tsbEditProject.Image")));
         this.tsbEditProject.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.tsbEditProject.Margin = new System.Windows.Forms.Padding(3);
         this.tsbEditProject.Name = "tsbEditProject";
         this.tsbEditProject.Size = new System.Drawing.Size(164, 20);
         this.tsbEditProject.Text = "Edit Project Configuration";
         this.tsbEditProject.Click += new System.EventHandler(this.tsbEditProject_Click);
         // 
         // tsbPublish
         // 
         this.tsbPublish.Enabled = false;
         this.tsbPublish.Image = ((System.Drawing.Image)(resources.GetObject("tsbPublish.Image")));
         this.tsbPublish.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.tsbPublish.Margin = new System.Windows.Forms.Padding(3);
         this.tsbPublish.Name = "tsbPublish";
         this.tsbPublish.Size = new System.Drawing.Size(66, 20);
         this.tsbPublish.Text = "Publish";
         this.tsbPublish.Click += new System.EventHandler(this.tsbPublish_Click);
         // 
         // tsbCancelUpdate
         // 
         this.tsbCancelUpdate.Enabled = false;
         this.tsbCancelUpdate.Image = ((System.Drawing.Image)(resources.GetObject("tsbCancelUpdate.Image")));
         this.tsbCancelUpdate.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.tsbCancelUpdate.Margin = new System.Windows.Forms.Padding(3);
         this.tsbCancelUpdate.Name = "tsbCancelUpdate";
         this.tsbCancelUpdate.Size = new System.Drawing.Size(63, 20);
         this.tsbCancelUpdate.Text = "Cancel";
         this.tsbCancelUpdate.Click += new System.EventHandler(this.tsbCancelUpdate_Click);
         // 
         // tslCurrentFile
         // 
         this.tslCurrentFile.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
         this.tslCurrentFile.Name = "tslCurrentFile";
         this.tslCurrentFile.Size = new System.Drawing.Size(0, 23);
         // 
         // LoaderUI
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.panel2);
         this.Controls.Add(this.panel1);
         this.Controls.Add(this.toolStrip1);
         this.Name = "LoaderUI";
         this.Size = new System.Drawing.Size(813, 437);
         this.panel1.ResumeLayout(false);
         this.panel1.PerformLayout();
         this.panel2.ResumeLayout(false);
         this.contextMenuStrip1.ResumeLayout(false);
         this.toolStrip1.ResumeLayout(false);
         this.toolStrip1.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion

      private System.Windows.Forms.Timer timer1;
      private System.Windows.Forms.Panel panel1;
      private System.Windows.Forms.Panel panel2;
      private System.Windows.Forms.Label lblCurrentProject;
      private Aga.Controls.Tree.TreeColumn tcStep;
      private Aga.Controls.Tree.TreeColumn tcStatus;
      private Aga.Controls.Tree.TreeColumn tcElapsed;
      private Aga.Controls.Tree.NodeControls.NodeTextBox ntbStatus;
      private Aga.Controls.Tree.NodeControls.NodeTextBox ntbElapsed;
      private Aga.Controls.Tree.NodeControls.NodeCheckBox ncbChecked;
      private Aga.Controls.Tree.NodeControls.NodeTextBox ntbText;
      public System.Windows.Forms.Label lblCurrentJnior;
      private System.Windows.Forms.Splitter splitter1;
      private System.Windows.Forms.TabControl tabControl1;
      private Aga.Controls.Tree.TreeViewAdv tvaSteps;
      private Aga.Controls.Tree.TreeColumn tcProgress;
      private Aga.Controls.Tree.NodeControls.NodeTextBox ntbProgress;
      private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
      private System.Windows.Forms.ToolStripMenuItem openProjectToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem closeProjectToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem editProjectToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem publishUpdateToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem cancelToolStripMenuItem;
      private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.ToolStrip toolStrip1;
      private System.Windows.Forms.ToolStripButton tsbOpenProject;
      private System.Windows.Forms.ToolStripButton tsbCloseProject;
      private System.Windows.Forms.ToolStripButton tsbEditProject;
      private System.Windows.Forms.ToolStripButton tsbPublish;
      private System.Windows.Forms.ToolStripButton tsbCancelUpdate;
      private System.Windows.Forms.ToolStripLabel tslCurrentFile;
      private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
      private System.Windows.Forms.ToolStripMenuItem addNewUpdateTabToolStripMenuItem;
   }
}
