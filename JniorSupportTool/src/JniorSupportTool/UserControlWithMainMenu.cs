/*
 * Base control whose GetMenuStrip returns no context menu unless overridden.
 */
using System.Windows.Forms;

namespace JniorSupportTool
{
    public class UserControlWithMainMenu : UserControl
    {

        public virtual ContextMenuStrip GetMenuStrip()
        {
            return null;
        }
    }
}
