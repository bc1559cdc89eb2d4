namespace LogAggregator
{
    partial class LogAggregatorUI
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogAggregatorUI));
            this.lvwEvents = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.linkClose = new System.Windows.Forms.LinkLabel();
            this.linkClearFilter = new System.Windows.Forms.LinkLabel();
            this.btnSearch = new System.Windows.Forms.Button();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.lblLogDirectory = new System.Windows.Forms.Label();
            this.linkAggregateSavedLogs = new System.Windows.Forms.LinkLabel();
            this.linkFilter = new System.Windows.Forms.LinkLabel();
            this.linkAggregateRemoteLogs = new System.Windows.Forms.LinkLabel();
            this.linkPrint = new System.Windows.Forms.LinkLabel();
            this.linkPrintPreview = new System.Windows.Forms.LinkLabel();
            this.linkSaveCurrentView = new System.Windows.Forms.LinkLabel();
            this.printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
            this.txtResult = new System.Windows.Forms.RichTextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.aggregateSavedLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aggregateRemoteLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveCurrentViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.filterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearFilterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvwEvents
            // 
            this.lvwEvents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.lvwEvents.Dock = System.Windows.Forms.DockStyle.Right;
            this.lvwEvents.FullRowSelect = true;
            this.lvwEvents.HideSelection = false;
            this.lvwEvents.Location = new System.Drawing.Point(488, 60);
            this.lvwEvents.Name = "lvwEvents";
            this.lvwEvents.Size = new System.Drawing.Size(292, 339);
            this.lvwEvents.TabIndex = 6;
            this.lvwEvents.UseCompatibleStateImageBehavior = false;
            this.lvwEvents.View = System.Windows.Forms.View.Details;
            this.lvwEvents.DoubleClick += new System.EventHandler(this.lvwEvents_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Time";
            this.columnHeader1.Width = 148;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Event";
            this.columnHeader2.Width = 122;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Location";
            this.columnHeader3.Width = 0;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Row";
            this.columnHeader4.Width = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.linkClose);
            this.panel1.Controls.Add(this.linkClearFilter);
            this.panel1.Controls.Add(this.btnSearch);
            this.panel1.Controls.Add(this.txtSearch);
            this.panel1.Controls.Add(this.lblLogDirectory);
            this.panel1.Controls.Add(this.linkAggregateSavedLogs);
            this.panel1.Controls.Add(this.linkFilter);
            this.panel1.Controls.Add(this.linkAggregateRemoteLogs);
            this.panel1.Controls.Add(this.linkPrint);
            this.panel1.Controls.Add(this.linkPrintPreview);
            this.panel1.Controls.Add(this.linkSaveCurrentView);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(780, 60);
            this.panel1.TabIndex = 4;
            // 
            // linkClose
            // 
            this.linkClose.AutoSize = true;
            this.linkClose.Enabled = false;
            this.linkClose.Location = new System.Drawing.Point(578, 10);
            this.linkClose.Name = "linkClose";
            this.linkClose.Size = new System.Drawing.Size(33, 13);
            this.linkClose.TabIndex = 11;
            this.linkClose.TabStop = true;
            this.linkClose.Text = "Close";
            this.linkClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkClose_LinkClicked);
            // 
            // linkClearFilter
            // 
            this.linkClearFilter.AutoSize = true;
            this.linkClearFilter.Enabled = false;
            this.linkClearFilter.Location = new System.Drawing.Point(516, 10);
            this.linkClearFilter.Name = "linkClearFilter";
            this.linkClearFilter.Size = new System.Drawing.Size(56, 13);
            this.linkClearFilter.TabIndex = 10;
            this.linkClearFilter.TabStop = true;
            this.linkClearFilter.Text = "Clear Filter";
            this.linkClearFilter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkClearFilter_LinkClicked);
            // 
            // btnSearch
            // 
            this.btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSearch.Location = new System.Drawing.Point(702, 33);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(75, 23);
            this.btnSearch.TabIndex = 9;
            this.btnSearch.Text = "Search";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // txtSearch
            // 
            this.txtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearch.Location = new System.Drawing.Point(546, 35);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(150, 20);
            this.txtSearch.TabIndex = 8;
            this.txtSearch.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtSearch_KeyUp);
            // 
            // lblLogDirectory
            // 
            this.lblLogDirectory.AutoSize = true;
            this.lblLogDirectory.Location = new System.Drawing.Point(3, 35);
            this.lblLogDirectory.Name = "lblLogDirectory";
            this.lblLogDirectory.Size = new System.Drawing.Size(76, 13);
            this.lblLogDirectory.TabIndex = 8;
            this.lblLogDirectory.Text = "Log Directory :";
            // 
            // linkAggregateSavedLogs
            // 
            this.linkAggregateSavedLogs.AutoSize = true;
            this.linkAggregateSavedLogs.Location = new System.Drawing.Point(3, 10);
            this.linkAggregateSavedLogs.Name = "linkAggregateSavedLogs";
            this.linkAggregateSavedLogs.Size = new System.Drawing.Size(116, 13);
            this.linkAggregateSavedLogs.TabIndex = 7;
            this.linkAggregateSavedLogs.TabStop = true;
            this.linkAggregateSavedLogs.Text = "Aggregate Saved Logs";
            this.linkAggregateSavedLogs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkAggregateSavedLogs_LinkClicked);
            // 
            // linkFilter
            // 
            this.linkFilter.AutoSize = true;
            this.linkFilter.Enabled = false;
            this.linkFilter.Location = new System.Drawing.Point(481, 10);
            this.linkFilter.Name = "linkFilter";
            this.linkFilter.Size = new System.Drawing.Size(29, 13);
            this.linkFilter.TabIndex = 7;
            this.linkFilter.TabStop = true;
            this.linkFilter.Text = "Filter";
            this.linkFilter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkFilter_LinkClicked);
            // 
            // linkAggregateRemoteLogs
            // 
            this.linkAggregateRemoteLogs.AutoSize = true;
            this.linkAggregateRemoteLogs.Location = new System.Drawing.Point(125, 10);
            this.linkAggregateRemoteLogs.Name = "linkAggregateRemoteLogs";
            this.linkAggregateRemoteLogs.Size = new System.Drawing.Size(140, 13);
            this.linkAggregateRemoteLogs.TabIndex = 6;
            this.linkAggregateRemoteLogs.TabStop = true;
            this.linkAggregateRemoteLogs.Text = "Aggregate Logs from JNIOR";
            this.linkAggregateRemoteLogs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkAggregateRemoteLogs_LinkClicked);
            // 
            // linkPrint
            // 
            this.linkPrint.AutoSize = true;
            this.linkPrint.Enabled = false;
            this.linkPrint.Location = new System.Drawing.Point(447, 10);
            this.linkPrint.Name = "linkPrint";
            this.linkPrint.Size = new System.Drawing.Size(28, 13);
            this.linkPrint.TabIndex = 5;
            this.linkPrint.TabStop = true;
            this.linkPrint.Text = "Print";
            this.linkPrint.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkPrint_LinkClicked);
            // 
            // linkPrintPreview
            // 
            this.linkPrintPreview.AutoSize = true;
            this.linkPrintPreview.Enabled = false;
            this.linkPrintPreview.Location = new System.Drawing.Point(372, 10);
            this.linkPrintPreview.Name = "linkPrintPreview";
            this.linkPrintPreview.Size = new System.Drawing.Size(69, 13);
            this.linkPrintPreview.TabIndex = 4;
            this.linkPrintPreview.TabStop = true;
            this.linkPrintPreview.Text = "Print Preview";
            this.linkPrintPreview.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkPrintPreview_LinkClicked);
            // 
            // linkSaveCurrentView
            // 
            this.linkSaveCurrentView.AutoSize = true;
            this.linkSaveCurrentView.Enabled = false;
            this.linkSaveCurrentView.Location = new System.Drawing.Point(271, 10);
            this.linkSaveCurrentView.Name = "linkSaveCurrentView";
            this.linkSaveCurrentView.Size = new System.Drawing.Size(95, 13);
            this.linkSaveCurrentView.TabIndex = 3;
            this.linkSaveCurrentView.TabStop = true;
            this.linkSaveCurrentView.Text = "Save Current View";
            this.linkSaveCurrentView.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSaveCurrentView_LinkClicked);
            // 
            // printPreviewDialog
            // 
            this.printPreviewDialog.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.printPreviewDialog.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.printPreviewDialog.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.printPreviewDialog.ClientSize = new System.Drawing.Size(400, 300);
            this.printPreviewDialog.Enabled = true;
            this.printPreviewDialog.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog.Icon")));
            this.printPreviewDialog.Name = "printPreviewDialog";
            this.printPreviewDialog.Visible = false;
            // 
            // txtResult
            // 
            this.txtResult.BackColor = System.Drawing.Color.White;
            this.txtResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtResult.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtResult.HideSelection = false;
            this.txtResult.Location = new System.Drawing.Point(0, 60);
            this.txtResult.Name = "txtResult";
            this.txtResult.ReadOnly = true;
            this.txtResult.Size = new System.Drawing.Size(488, 339);
            this.txtResult.TabIndex = 7;
            this.txtResult.Text = "";
            this.txtResult.WordWrap = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aggregateSavedLogsToolStripMenuItem,
            this.aggregateRemoteLogsToolStripMenuItem,
            this.saveCurrentViewToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.toolStripMenuItem1,
            this.printPreviewToolStripMenuItem,
            this.printToolStripMenuItem,
            this.toolStripMenuItem2,
            this.filterToolStripMenuItem,
            this.clearFilterToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(202, 192);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // aggregateSavedLogsToolStripMenuItem
            // 
            this.aggregateSavedLogsToolStripMenuItem.Name = "aggregateSavedLogsToolStripMenuItem";
            this.aggregateSavedLogsToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.aggregateSavedLogsToolStripMenuItem.Text = "Aggregate Saved Logs";
            this.aggregateSavedLogsToolStripMenuItem.Click += new System.EventHandler(this.aggregateSavedLogsToolStripMenuItem_Click);
            // 
            // aggregateRemoteLogsToolStripMenuItem
            // 
            this.aggregateRemoteLogsToolStripMenuItem.Name = "aggregateRemoteLogsToolStripMenuItem";
            this.aggregateRemoteLogsToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.aggregateRemoteLogsToolStripMenuItem.Text = "Aggregate Remote Logs";
            this.aggregateRemoteLogsToolStripMenuItem.Click += new System.EventHandler(this.aggregateRemoteLogsToolStripMenuItem_Click);
            // 
            // saveCurrentViewToolStripMenuItem
            // 
            this.saveCurrentViewToolStripMenuItem.Name = "saveCurrentViewToolStripMenuItem";
            this.saveCurrentViewToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.saveCurrentViewToolStripMenuItem.Text = "Save Current View";
            this.saveCurrentViewToolStripMenuItem.Click += new System.EventHandler(this.saveCurrentViewToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(198, 6);
            // 
            // printPreviewToolStripMenuItem
            // 
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            this.printPreviewToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.printPreviewToolStripMenuItem.Text = "Print Preview";
            this.printPreviewToolStripMenuItem.Click += new System.EventHandler(this.printPreviewToolStripMenuItem_Click_1);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.printToolStripMenuItem.Text = "Print";
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click_1);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(198, 6);
            // 
            // filterToolStripMenuItem
            // 
            this.filterToolStripMenuItem.Name = "filterToolStripMenuItem";
            this.filterToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.filterToolStripMenuItem.Text = "Filter";
            this.filterToolStripMenuItem.Click += new System.EventHandler(this.filterToolStripMenuItem_Click);
            // 
            // clearFilterToolStripMenuItem
            // 
            this.clearFilterToolStripMenuItem.Name = "clearFilterToolStripMenuItem";
            this.clearFilterToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.clearFilterToolStripMenuItem.Text = "Clear Filter";
            this.clearFilterToolStripMenuItem.Click += new System.EventHandler(this.clearFilterToolStripMenuItem_Click);
            // 
            // LogAggregatorUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtResult);
            this.Controls.Add(this.lvwEvents);
            this.Controls.Add(this.panel1);
            this.Name = "LogAggregatorUI";
            this.Size = new System.Drawing.Size(780, 399);
            this.Load += new System.EventHandler(this.LogAggregatorUI_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lvwEvents;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog;
        private System.Windows.Forms.LinkLabel linkFilter;
        private System.Windows.Forms.LinkLabel linkAggregateRemoteLogs;
        private System.Windows.Forms.LinkLabel linkPrint;
        private System.Windows.Forms.LinkLabel linkPrintPreview;
        private System.Windows.Forms.LinkLabel linkSaveCurrentView;
        private System.Windows.Forms.LinkLabel linkAggregateSavedLogs;
        private System.Windows.Forms.Label lblLogDirectory;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.LinkLabel linkClose;
        private System.Windows.Forms.LinkLabel linkClearFilter;
        private System.Windows.Forms.RichTextBox txtResult;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem aggregateSavedLogsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aggregateRemoteLogsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveCurrentViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem printPreviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem filterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearFilterToolStripMenuItem;
    }
}
