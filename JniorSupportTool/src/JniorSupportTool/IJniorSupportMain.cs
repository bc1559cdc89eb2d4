/*
 * Declares a message-preprocessing contract and a delegate type for directory-change events.
 */
using System.Drawing.Text;
using System.Windows.Forms;

namespace JniorSupportTool
{
    interface IJniorSupportMain
    {
        /// <summary>
        /// Same signature as Control.PreProcessMessage, which every WinForms control inherits.
        /// </summary>
        bool PreProcessMessage(ref System.Windows.Forms.Message msg);
    }

    public delegate void MyDirectoryChanedHandler(object sender, MyDirectoryEventArgs e);
}
