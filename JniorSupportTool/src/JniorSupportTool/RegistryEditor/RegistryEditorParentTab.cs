/*
 * Shows one page per device in a tab control, each filled by a docked RegistryEditorTab. Add opens
 * a multi-select device dialog, then adds and selects a page for each chosen device. Remove hands
 * the selected page to its editor's RemoveTab. RemoveJnior can be called from any thread and moves
 * to the UI thread before taking the page out.
 */
using System;
using System.Windows.Forms;
using Common;
using Evraria;

namespace JniorSupportTool.RegistryEditor
{
    /// <summary>
    /// The Registry Editor tab: one page with a RegistryEditorTab for each device added.
    /// </summary>
    public class RegistryEditorParentTab : UserControlWithMainMenu
    {
        public RegistryEditorParentTab()
        {
            InitializeComponent();
        }

        private void tsbAddJnior_Click(object sender, EventArgs e)
        {
            JniorSelection jniorSelection = new JniorSelection();
            jniorSelection.MultiSelect = true;
            // Cancelling the dialog adds nothing.
            if (jniorSelection.ShowDialog(this) != DialogResult.OK)
                return;
            foreach (JniorInfo jniorInfo in jniorSelection.SelectedJniors)
                AddJnior(jniorInfo);
        }

        /// <summary>
        /// Adds a page that edits the device's registry; the RegistryEditorTab names the page it is on.
        /// </summary>
        private void AddJnior(JniorInfo jniorInfo)
        {
            RegistryEditorTab registryEditorTab = new RegistryEditorTab();
            registryEditorTab.Dock = DockStyle.Fill;
            TabPage tabPage = new TabPage();
            tabPage.UseVisualStyleBackColor = true;
            tabPage.Controls.Add(registryEditorTab);
            tabControl.TabPages.Add(tabPage);
            tabControl.SelectedTab = tabPage;
            // Runs after the page is added and selected, so the editor already sits inside its
            // TabPage when it takes on the device.
            registryEditorTab.AddJnior(jniorInfo);
        }

        private void tsbRemoveJnior_Click(object sender, EventArgs e)
        {
            // With no page selected there is no editor to remove.
            if (tabControl.SelectedTab == null)
                return;
            tabControl.Focus();
            ((RegistryEditorTab)tabControl.SelectedTab.Controls[0]).RemoveTab();
        }

        /// <summary>
        /// Removes a device's page; may be called from any thread.
        /// </summary>
        public void RemoveJnior(TabPage tabPage)
        {
            if (InvokeRequired)
            {
                // Invoke blocks until the UI thread has run this method again, where
                // InvokeRequired is false and the removal goes ahead.
                Invoke(new MethodInvoker(() => RemoveJnior(tabPage)));
                return;
            }
            // Mono fails on removing a page that holds the focus
            tabControl.Focus();
            tabControl.TabPages.Remove(tabPage);
        }

        /// <summary>
        /// tabControl is added before toolStrip1, so the strip docks to the top first and the
        /// filling tab control takes the space left below it.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbAddJnior = new System.Windows.Forms.ToolStripButton();
            this.tsbRemoveJnior = new System.Windows.Forms.ToolStripButton();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAddJnior,
            this.tsbRemoveJnior});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabIndex = 1;
            // 
            // tsbAddJnior
            // 
            this.tsbAddJnior.Name = "tsbAddJnior";
            this.tsbAddJnior.Text = "Add Jnior";
            this.tsbAddJnior.Click += new System.EventHandler(this.tsbAddJnior_Click);
            // 
            // tsbRemoveJnior
            // 
            this.tsbRemoveJnior.Name = "tsbRemoveJnior";
            this.tsbRemoveJnior.Text = "Remove JNIOR";
            this.tsbRemoveJnior.Click += new System.EventHandler(this.tsbRemoveJnior_Click);
            // 
            // tabControl
            // 
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Name = "tabControl";
            this.tabControl.TabIndex = 0;
            // 
            // RegistryEditorParentTab
            // 
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.toolStrip1);
            this.Name = "RegistryEditorParentTab";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbAddJnior;
        private System.Windows.Forms.ToolStripButton tsbRemoveJnior;
        private System.Windows.Forms.TabControl tabControl;
    }
}
