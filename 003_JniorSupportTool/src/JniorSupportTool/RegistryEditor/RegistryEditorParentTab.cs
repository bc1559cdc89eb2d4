using System.Windows.Forms;

namespace JniorSupportTool.RegistryEditor
{
    /// <summary>
    /// The Registry Editor tab: one page with a RegistryEditorTab for each device added.
    /// </summary>
    public class RegistryEditorParentTab : UserControlWithMainMenu
    {
        private TabControl tabControl;

        public RegistryEditorParentTab()
        {
            tabControl = new TabControl();
            tabControl.Dock = DockStyle.Fill;
            Controls.Add(tabControl);
        }

        /// <summary>
        /// Removes a device's page; may be called from any thread.
        /// </summary>
        public void RemoveJnior(TabPage tabPage)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => RemoveJnior(tabPage)));
                return;
            }
            tabControl.TabPages.Remove(tabPage);
        }
    }
}
