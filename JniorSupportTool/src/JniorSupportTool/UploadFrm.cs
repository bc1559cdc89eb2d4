using System.Windows.Forms;

namespace JniorSupportTool
{
    /// <summary>
    /// The Upload tab in a window of its own.
    /// </summary>
    public class UploadFrm : Form
    {
        public UploadFrm()
        {
            UploadTab uploadTab = new UploadTab();
            uploadTab.Dock = DockStyle.Fill;
            Controls.Add(uploadTab);
            Text = "Upload File";
            ClientSize = new System.Drawing.Size(915, 426);
        }
    }
}
