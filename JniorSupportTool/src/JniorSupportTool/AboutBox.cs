/*
 * Reads the product name and version from the running assembly and shows them in a fixed dialog
 * with a single OK button.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace JniorSupportTool
{
    /// <summary>
    /// Help > About: the program's name and version.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The assembly must carry AssemblyProductAttribute; if it does not, the cast yields
            // null and reading Product throws.
            string product = ((AssemblyProductAttribute)assembly.GetCustomAttribute(typeof(AssemblyProductAttribute))).Product;
            Label lblProduct = new Label();
            Label lblVersion = new Label();
            Button btnOk = new Button();

            Text = "About " + product;
            lblProduct.Text = product;
            // The version comes from the assembly name, in four parts such as 1.2.0.0.
            lblVersion.Text = "Version " + assembly.GetName().Version;
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;

            lblProduct.SetBounds(12, 15, 260, 17);
            lblVersion.SetBounds(12, 38, 260, 17);
            btnOk.SetBounds(197, 68, 75, 23);

            ClientSize = new Size(284, 103);
            Controls.AddRange(new Control[] { lblProduct, lblVersion, btnOk });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AcceptButton = btnOk;
            // OK is also the cancel button, so Esc closes the box as well.
            CancelButton = btnOk;
        }
    }
}
