/*
 * Static helpers that let worker threads read and change WinForms controls without touching them
 * off their own thread. Most methods check InvokeRequired on some control (a parent, the control
 * itself, a node's TreeView or the view) and, when it is true, call themselves again on the UI
 * thread through Control.Invoke with a private delegate of the same signature. Otherwise they act
 * directly. ShowDialog and DisplayMessageBox pass their result back through static fields rather
 * than Invoke's return value. AutoSizeDataGridColumn does no marshaling and must run on the grid's
 * thread.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Common
{
    public class FormUtils
    {
        #region Delegates

        /// <summary>
        /// Each delegate matches the method of the same name, so Control.Invoke can call that
        /// method again with the argument array, in the same order.
        /// </summary>
        private delegate void SetControlPropertyThreadSafeDelegate(Control control, string propertyName, object propertyValue);
        private delegate DialogResult ShowDialogHandler(Control parent, IWin32Window owner, Form form);
        private delegate void SetControlTextHandler(Control parent, Control control, String text);
        private delegate void ExpandTreeNodeHandler(Control parent, TreeNode tnode);
        private delegate void AppendControlTextHandler(Control parent, Control control, String text);
        private delegate void EnableControlHandler(Control parent, Control control, bool enabled);
        private delegate void AddCheckedListBoxItemHandler(Control parent, CheckedListBox checkedListBox, object item, bool isChecked);
        private delegate DialogResult DisplayMessageBoxHandler(Control parent, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
        private delegate void SetFocusHandler(Control parent, Control control);
        private delegate void SetTreeNodeTextHandler(TreeNode treeNode, String text);
        private delegate void AppendTextBoxHandler(TextBox txtBox, string text);
        private delegate void TextBoxReadOnlyHandler(TextBox control, bool readOnly);
        private delegate TreeNode AddTreeNodeHandler(TreeView tvw, TreeNode node, string item);
        private delegate void ClearTreeNodeHandler(TreeNode node);
        private delegate void AddListViewItemHandler(ListView lvw, ListViewItem lvi);
        private delegate void ClearListViewHandler(ListView lvw);

        #endregion

        /// <summary>
        /// The property is looked up by name through reflection when the method runs, so a
        /// misspelled name fails at run time, not at compile time; for example ("Text", "Ready")
        /// sets control.Text to "Ready".
        /// </summary>
        public static void SetControlPropertyThreadSafe(Control control, string propertyName, object propertyValue)
        {
            if (control.InvokeRequired)
            {
                // Invoke is synchronous: the worker thread blocks until the UI thread has set the
                // property.
                control.Invoke(new SetControlPropertyThreadSafeDelegate(SetControlPropertyThreadSafe), new object[] { control, propertyName, propertyValue });
            }
            else
            {
                control.GetType().InvokeMember(propertyName, System.Reflection.BindingFlags.SetProperty, null, control, new object[] { propertyValue });
            }
        }

        /// <summary>
        /// Shared by every ShowDialog call, whatever the thread, and read by the worker after the
        /// nested UI-thread call writes it.
        /// </summary>
        private static DialogResult showDialogMessageBoxResult = DialogResult.None;
        public static DialogResult ShowDialog(Control parent, IWin32Window owner, Form form)
        {
            if (parent.InvokeRequired)
            {
                // Reset before invoking so the loop below can tell a fresh result from the
                // previous call's.
                showDialogMessageBoxResult = DialogResult.None;
                parent.Invoke(new ShowDialogHandler(ShowDialog), new object[] { parent, owner, form });
                // Invoke waits for the nested call, which stores form.ShowDialog's result, so this
                // loop only runs while the field still reads None after Invoke returns.
                while (showDialogMessageBoxResult == DialogResult.None)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                return showDialogMessageBoxResult;
            }
            else
            {
                showDialogMessageBoxResult = form.ShowDialog(owner);
                return showDialogMessageBoxResult;
            }
        }
        /// <summary>
        /// Unlike most helpers here, the thread check uses the target control; parent is only
        /// passed through.
        /// </summary>
        public static void SetControlText(Control parent, Control control, String text)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new SetControlTextHandler(SetControlText), new object[] { parent, control, text });
            }
            else
            {
                if (!control.IsDisposed)
                {
                    control.Text = text;
                }
            }
        }
        /// <summary>
        /// tnode is expanded on parent's thread, so it should belong to a control created on that
        /// thread.
        /// </summary>
        public static void ExpandTreeNode(Control parent, TreeNode tnode)
        {
            if (parent.InvokeRequired)
            {
                parent.Invoke(new ExpandTreeNodeHandler(ExpandTreeNode), new object[] { parent, tnode });
            }
            else
            {
                tnode.Expand();
            }
        }
        public static void AppendControlText(Control parent, Control control, String text)
        {
            if (parent.InvokeRequired)
            {
                parent.Invoke(new AppendControlTextHandler(AppendControlText), new object[] { parent, control, text });
            }
            else
            {
                if (!control.IsDisposed)
                {
                    // AppendText adds to the end and scrolls the box there. Other controls get
                    // plain concatenation: Text "abc" plus "def" gives "abcdef".
                    if (control is TextBox)
                    {
                        ((TextBox)control).AppendText(text);
                    }
                    else
                    {
                        control.Text += text;
                    }
                }
            }
        }
        /// <summary>
        /// Any exception is swallowed, so a parent disposed between the check and Invoke makes the
        /// call do nothing; a disposed parent skips the update entirely.
        /// </summary>
        public static void EnableControl(Control parent, Control control, Boolean enabled)
        {
            try
            {
                if (parent.InvokeRequired)
                {
                    if (!parent.IsDisposed)
                    {
                        parent.Invoke(new EnableControlHandler(EnableControl), new object[] { parent, control, enabled });
                    }
                }
                else
                {
                    if (!control.IsDisposed)
                    {
                        control.Enabled = enabled;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public static void AddCheckedListBoxItem(Control parent, CheckedListBox checkedListBox, object item, bool isChecked)
        {
            if (parent.InvokeRequired)
            {
                parent.Invoke(new AddCheckedListBoxItemHandler(AddCheckedListBoxItem), new object[] { parent, checkedListBox, item, isChecked });
            }
            else
            {
                if (!checkedListBox.IsDisposed)
                {
                    // The item is added with its initial checked state already set. A disposed
                    // list is left untouched.
                    checkedListBox.Items.Add(item, isChecked);
                }
            }
        }
        
        /// <summary>
        /// Same hand-off as showDialogMessageBoxResult, kept in a separate field so message boxes
        /// and dialogs don't overwrite each other's result.
        /// </summary>
        private static DialogResult messageBoxResult = DialogResult.None;
        public static DialogResult DisplayMessageBox(Control parent, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            if (parent.InvokeRequired)
            {
                messageBoxResult = DialogResult.None;
                parent.Invoke(new DisplayMessageBoxHandler(DisplayMessageBox), new object[] { parent, text, caption, buttons, icon, defaultButton });
                while (messageBoxResult == DialogResult.None)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                return messageBoxResult;
            }
            else
            {
                // parent is passed as the owner, so the box is modal to that window.
                messageBoxResult = MessageBox.Show(parent, text, caption, buttons, icon, defaultButton);
                return messageBoxResult;
            }
        }
        public static void SetFocus(Control parent, Control control)
        {
            if (parent.InvokeRequired)
            {
                parent.Invoke(new SetFocusHandler(SetFocus), new object[] { parent, control });
            }
            else
            {
                // The bool returned by Focus is ignored, so a failed focus goes unreported.
                control.Focus();
            }
        }
        /// <summary>
        /// Sets a column's width to its widest cell text plus 8 pixels. Each non-null value is
        /// measured with the grid's font and a typographic format, wrapped at 500, so very long
        /// text is capped near that width. For example, if the widest cell measures 73.6, the width
        /// becomes (int)73.6 + 8 = 81. Header text is not measured, and an empty grid gets a width
        /// of 8.
        /// </summary>
        public static void AutoSizeDataGridColumn(DataGridView dgv, int col)
        {
            float width = 0;

            // To set a specific column width.
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(dgv.Handle);
            System.Drawing.StringFormat fmt = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericTypographic);

            if (!dgv.IsDisposed)
            {
                for (int i = 0; i < dgv.RowCount; i++)
                {
                    if (dgv[col, i].Value != null)
                    {
                        System.Drawing.SizeF size = g.MeasureString(dgv[col, i].Value.ToString(), dgv.Font, 500, fmt);
                        if (size.Width > width)
                            width = size.Width;
                    }
                }
            }

            // The Graphics is released before the width is applied; it is only needed for
            // measuring.
            g.Dispose();
            if (!dgv.IsDisposed)
            {
                dgv.Columns[col].Width = (int)width + 8;
            }
        }
        /// <summary>
        /// The node must already be in a TreeView, since that view picks the thread.
        /// </summary>
        public static void SetTreeNodeText(TreeNode treeNode, string text)
        {
            if (treeNode.TreeView.InvokeRequired)
            {
                treeNode.TreeView.Invoke(new SetTreeNodeTextHandler(SetTreeNodeText), new object[] { treeNode, text });
            }
            else
            {
                treeNode.Text = text;
            }
        }
        /// <summary>
        /// Does the same as AppendControlText's TextBox branch, but checks the box's own thread.
        /// </summary>
        public static void AppendTextBox(TextBox txtBox, string text)
        {
            if (txtBox.InvokeRequired)
            {
                txtBox.Invoke(new AppendTextBoxHandler(AppendTextBox), new object[] { txtBox, text });
            }
            else
            {
                if (!txtBox.IsDisposed)
                {
                    txtBox.AppendText(text);
                }
            }
        }
        /// <summary>
        /// Not marshaled if the box is disposed; the property is set directly on its thread.
        /// </summary>
        public static void TextBoxReadOnly(TextBox txtBox, bool readOnly)
        {
            if (txtBox.InvokeRequired)
            {
                txtBox.Invoke(new TextBoxReadOnlyHandler(TextBoxReadOnly), new object[] { txtBox, readOnly });
            }
            else
            {
                txtBox.ReadOnly = readOnly;
            }
        }
        /// <summary>
        /// A null node adds a root item, otherwise a child of node. The new TreeNode comes back
        /// through Invoke's return value, so callers can nest further items under it.
        /// </summary>
        public static TreeNode AddTreeNode(TreeView tvw, TreeNode node, string item)
        {
            if (tvw.InvokeRequired)
            {
                return (TreeNode)tvw.Invoke(new AddTreeNodeHandler(AddTreeNode), new object[] { tvw, node, item });
            }
            else
            {
                if (node == null)
                {
                    return tvw.Nodes.Add(item);
                }
                else
                {
                    return node.Nodes.Add(item);
                }
            }
        }
        /// <summary>
        /// Only the children are removed; the node itself stays in the tree. A null node is
        /// ignored.
        /// </summary>
        public static void ClearTreeNode(TreeNode node)
        {
            if (node == null)
                return;

            if (node.TreeView.InvokeRequired)
            {
                node.TreeView.Invoke(new ClearTreeNodeHandler(ClearTreeNode), new object[] { node });
            }
            else
            {
                node.Nodes.Clear();
            }
        }
        /// <summary>
        /// The item is added as given, so an item that already belongs to a list must not be passed
        /// in again.
        /// </summary>
        public static void AddListViewItem(ListView lvw, ListViewItem lvi)
        {
            if (lvw.InvokeRequired)
            {
                lvw.Invoke(new AddListViewItemHandler(AddListViewItem), new object[] { lvw, lvi });
            }
            else
            {
                lvw.Items.Add(lvi);
            }
        }
        /// <summary>
        /// Removes every item but keeps the columns.
        /// </summary>
        public static void ClearListView(ListView lvw)
        {
            if (lvw.InvokeRequired)
            {
                lvw.Invoke(new ClearListViewHandler(ClearListView), new object[] { lvw });
            }
            else
            {
                lvw.Items.Clear();
            }
        }
    }
}
