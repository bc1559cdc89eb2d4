/*
 * A checked-list form that SetItems fills with strings. SelectedItems returns the ticked strings
 * in list order. When PreSelected is set, items are ticked as the form loads. When
 * MultipleSelectionAllowed is false, the ItemCheck handler unticks every other item as soon as one
 * is ticked, so at most one stays ticked. Both flags must be set before the dialog is shown.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Lets the user tick one or more of a list of items.
    /// </summary>
    public class SelectItems : Form
    {
        private CheckedListBox clbItems = new CheckedListBox();

        public SelectItems()
        {
            Button btnOk = new Button();
            Button btnCancel = new Button();

            Text = "Select Items";
            // Several ticks are allowed by default; set this to false for a single choice.
            MultipleSelectionAllowed = true;
            clbItems.CheckOnClick = true;
            clbItems.ItemCheck += clbItems_ItemCheck;
            btnOk.Text = "OK";
            btnCancel.Text = "Cancel";
            btnOk.DialogResult = DialogResult.OK;
            btnCancel.DialogResult = DialogResult.Cancel;

            clbItems.SetBounds(12, 12, 300, 229);
            clbItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnOk.SetBounds(156, 250, 75, 23);
            btnCancel.SetBounds(237, 250, 75, 23);
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            ClientSize = new Size(324, 285);
            Controls.AddRange(new Control[] { clbItems, btnOk, btnCancel });
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// When set, every item starts ticked.
        /// </summary>
        public bool PreSelected { get; set; }

        public bool MultipleSelectionAllowed { get; set; }

        /// <summary>
        /// Replaces the whole list, and any earlier ticks go with it.
        /// </summary>
        public void SetItems(string[] items)
        {
            clbItems.Items.Clear();
            // The items must be strings, because SelectedItems casts each ticked item to string.
            clbItems.Items.AddRange(items);
        }

        public string[] SelectedItems
        {
            get
            {
                List<string> selected = new List<string>();
                // CheckedItems follows index order, so the result keeps the order that SetItems
                // gave.
                foreach (object item in clbItems.CheckedItems)
                    selected.Add((string)item);
                return selected.ToArray();
            }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            if (PreSelected)
            {
                // In single mode, i == 0 ends the loop at i = 1: with three items only the first
                // is ticked. An empty list ticks nothing.
                for (int i = 0; i < clbItems.Items.Count && (MultipleSelectionAllowed || i == 0); i++)
                    clbItems.SetItemChecked(i, true);
            }
        }

        private void clbItems_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Only a new tick in single mode needs the others cleared; unticking changes nothing.
            if (MultipleSelectionAllowed || e.NewValue != CheckState.Checked)
                return;
            for (int i = 0; i < clbItems.Items.Count; i++)
            {
                // ItemCheck fires before the change is applied. Each SetItemChecked(false) raises
                // ItemCheck again with Unchecked, which returns at the check above, so the handler
                // does not loop.
                if (i != e.Index && clbItems.GetItemChecked(i))
                    clbItems.SetItemChecked(i, false);
            }
        }
    }
}
