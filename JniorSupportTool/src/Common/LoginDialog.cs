/*
 * A fixed login form whose two text boxes are read through UserName and Password after it closes.
 * RequestCredentials lets a background thread ask for a login. It runs the dialog on the owner's
 * UI thread with Invoke, and the calling thread waits for the answer. It then stores the entry on
 * the device record of the telnet client and returns that record's Credentials.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Evraria;
using JniorUpdateLibrary;

namespace Common
{
    /// <summary>
    /// Asks for the user name and password of a device.
    /// </summary>
    public class LoginDialog : Form
    {
        private TextBox txtUserName = new TextBox();
        private TextBox txtPassword = new TextBox();

        public LoginDialog(string host)
        {
            Label lblHost = new Label();
            Label lblUserName = new Label();
            Label lblPassword = new Label();
            Button btnOk = new Button();
            Button btnCancel = new Button();

            Text = "Login";
            lblHost.Text = "Enter the login for " + host;
            lblUserName.Text = "User Name:";
            lblPassword.Text = "Password:";
            // The password is masked as it is typed.
            txtPassword.UseSystemPasswordChar = true;
            btnOk.Text = "OK";
            btnCancel.Text = "Cancel";
            btnOk.DialogResult = DialogResult.OK;
            btnCancel.DialogResult = DialogResult.Cancel;

            lblHost.SetBounds(9, 12, 270, 17);
            lblUserName.SetBounds(9, 39, 70, 17);
            txtUserName.SetBounds(85, 36, 190, 20);
            lblPassword.SetBounds(9, 65, 70, 17);
            txtPassword.SetBounds(85, 62, 190, 20);
            btnOk.SetBounds(119, 95, 75, 23);
            btnCancel.SetBounds(200, 95, 75, 23);

            ClientSize = new Size(287, 130);
            Controls.AddRange(new Control[] { lblHost, lblUserName, txtUserName, lblPassword, txtPassword, btnOk, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string UserName
        {
            get { return txtUserName.Text; }
        }

        public string Password
        {
            get { return txtPassword.Text; }
        }

        /// <summary>
        /// Asks on owner's thread for the login to a telnet client's unit and keeps it in the unit's record; null when cancelled.
        /// </summary>
        public static NetworkCredential RequestCredentials(Control owner, object telnetClient)
        {
            // Invoke is synchronous, so the calling thread blocks until the dialog closes and then
            // receives the lambda's return value.
            return (NetworkCredential)owner.Invoke(new Func<NetworkCredential>(() =>
            {
                // The parameter is typed object but must hold a TelnetClient, or the cast throws
                // InvalidCastException.
                JniorInfo jniorInfo = ((TelnetClient)telnetClient).JniorInfo;
                LoginDialog ld = new LoginDialog(jniorInfo.IPAddress);
                // Esc and the title-bar close button also give Cancel, so each of these returns
                // null.
                if (ld.ShowDialog(owner) == DialogResult.Cancel)
                    return null;
                // The values are written to the shared record before Credentials is read from it.
                jniorInfo.UserName = ld.UserName;
                jniorInfo.Password = ld.Password;
                return jniorInfo.Credentials;
            }));
        }
    }
}
