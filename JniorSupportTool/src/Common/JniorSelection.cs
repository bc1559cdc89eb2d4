/*
 * A modal picker built from the device list: the constructor adds one detail row per record that
 * JniorInfo.GetJniorList() returns at that moment, keeping the record itself in the row's Tag.
 * After the dialog closes, SelectedJniors turns the selected rows back into those records. OK,
 * Enter or a double-click close it with OK; Cancel or Esc close it with Cancel. Only one row can
 * be selected unless MultiSelect is set to true before the dialog is shown.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Evraria;

namespace Common
{
    /// <summary>
    /// Lets the user pick one or more of the devices the program knows.
    /// </summary>
    public class JniorSelection : Form
    {
        private ListView lvwJniors = new ListView();

        public JniorSelection()
        {
            Button btnOk = new Button();
            Button btnCancel = new Button();

            Text = "Select JNIOR";
            lvwJniors.View = View.Details;
            lvwJniors.FullRowSelect = true;
            lvwJniors.HideSelection = false;
            // Single selection is the default; the MultiSelect property changes it.
            lvwJniors.MultiSelect = false;
            lvwJniors.Columns.Add("Hostname", 120);
            lvwJniors.Columns.Add("IP Address", 100);
            lvwJniors.Columns.Add("Serial Number", 90);
            lvwJniors.Columns.Add("OS Version", 80);
            // Rows are added only here, so a device that announces itself after the dialog was
            // built is not listed.
            foreach (JniorInfo jniorInfo in JniorInfo.GetJniorList())
            {
                ListViewItem item = new ListViewItem(new string[] { jniorInfo.HostName, jniorInfo.IPAddress, jniorInfo.SerialNumber.ToString(), jniorInfo.OSVersion });
                // The record rides in Tag so that SelectedJniors can return it without matching
                // the row's text.
                item.Tag = jniorInfo;
                lvwJniors.Items.Add(item);
            }
            // Setting DialogResult on a modal form closes it, so a double-click on a row acts like
            // OK with that row selected.
            lvwJniors.DoubleClick += (sender, e) => { DialogResult = DialogResult.OK; };
            btnOk.Text = "OK";
            btnCancel.Text = "Cancel";
            btnOk.DialogResult = DialogResult.OK;
            btnCancel.DialogResult = DialogResult.Cancel;

            lvwJniors.SetBounds(12, 12, 400, 229);
            lvwJniors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnOk.SetBounds(256, 250, 75, 23);
            btnCancel.SetBounds(337, 250, 75, 23);
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            ClientSize = new Size(424, 285);
            Controls.AddRange(new Control[] { lvwJniors, btnOk, btnCancel });
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public bool MultiSelect
        {
            get { return lvwJniors.MultiSelect; }
            set { lvwJniors.MultiSelect = value; }
        }

        /// <summary>
        /// The devices selected when the dialog closed.
        /// </summary>
        public JniorInfo[] SelectedJniors
        {
            get
            {
                List<JniorInfo> selected = new List<JniorInfo>();
                // With no row selected the array is empty, for example after OK is pressed on an
                // empty list, so callers must check its length.
                foreach (ListViewItem item in lvwJniors.SelectedItems)
                    selected.Add((JniorInfo)item.Tag);
                return selected.ToArray();
            }
        }
    }
}
