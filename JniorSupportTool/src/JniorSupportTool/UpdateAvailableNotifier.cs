using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace TaskbarNotifierDemo
{
    /// <summary>
    /// A note in the corner of the screen that a newer release is out. "Don't remind me" stores its version
    /// as DontRemindMeVersion, so that the update check stays quiet about it.
    /// </summary>
    public class UpdateAvailableNotifier : Form
    {
        private Label lblRelease = new Label();
        private string _version;

        public UpdateAvailableNotifier()
        {
            Button btnDontRemind = new Button();
            Button btnClose = new Button();

            Text = "Update Available";
            btnDontRemind.Text = "Don't remind me";
            btnClose.Text = "Close";
            btnDontRemind.Click += (sender, e) =>
            {
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(JniorSupportTool.Constants.JniorSupportToolKey).SetValue("DontRemindMeVersion", _version);
                Close();
            };
            btnClose.Click += (sender, e) => Close();

            lblRelease.SetBounds(12, 12, 236, 52);
            btnDontRemind.SetBounds(12, 72, 115, 23);
            btnClose.SetBounds(173, 72, 75, 23);

            ClientSize = new Size(260, 107);
            Controls.AddRange(new Control[] { lblRelease, btnDontRemind, btnClose });
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
        }

        /// <summary>
        /// Shows the release's name, version and date, as the release list gives them.
        /// </summary>
        public void SetReleaseInfo(JToken releaseInfo)
        {
            _version = (string)releaseInfo["Version"];
            lblRelease.Text = string.Format("{0} {1} is available.\r\nReleased {2}.\r\nUse Update Available > Install to install it.",
                (string)releaseInfo["Name"], _version, (string)releaseInfo["ReleaseDate"]);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width, area.Bottom - Height);
        }
    }
}
