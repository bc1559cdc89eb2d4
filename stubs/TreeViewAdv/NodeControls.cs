// Stand-in for the TreeViewAdv control (Aga.Controls): the cell controls, written from this program's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
    public class NodeControlValueEventArgs : EventArgs
    {
        public NodeControlValueEventArgs(TreeNodeAdv node) { Node = node; }
        public TreeNodeAdv Node { get; private set; }
        public object Value { get; set; }
    }

    public class DrawEventArgs : EventArgs
    {
        public DrawEventArgs(TreeNodeAdv node, Color textColor) { Node = node; TextColor = textColor; }
        public TreeNodeAdv Node { get; private set; }
        public Color TextColor { get; set; }
    }

    // One cell of a row, placed in ParentColumn (null hides it).
    public abstract class NodeControl
    {
        private TreeColumn _parentColumn;
        internal TreeViewAdv Parent;

        public TreeColumn ParentColumn
        {
            get { return _parentColumn; }
            set
            {
                _parentColumn = value;
                if (Parent != null) Parent.Repaint();
            }
        }

        public int LeftMargin { get; set; }
        public IToolTipProvider ToolTipProvider { get; set; }
        public event EventHandler<NodeControlValueEventArgs> IsVisibleValueNeeded;

        internal bool IsVisible(TreeNodeAdv node)
        {
            if (IsVisibleValueNeeded == null) return true;
            NodeControlValueEventArgs e = new NodeControlValueEventArgs(node) { Value = true };
            IsVisibleValueNeeded(this, e);
            return !false.Equals(e.Value);
        }

        internal abstract int MeasureWidth(TreeNodeAdv node);
        internal abstract void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds, bool selected);
    }

    // Reads and writes the node's property named DataPropertyName, or asks ValueNeeded/ValuePushed in VirtualMode.
    public abstract class BindableControl : NodeControl
    {
        public string DataPropertyName { get; set; }
        public bool VirtualMode { get; set; }
        public bool IncrementalSearchEnabled { get; set; }
        public bool EditEnabled { get; set; }
        public event EventHandler<NodeControlValueEventArgs> ValueNeeded;
        public event EventHandler<NodeControlValueEventArgs> ValuePushed;

        private PropertyInfo GetProperty(TreeNodeAdv node)
        {
            if (node.Tag == null || string.IsNullOrEmpty(DataPropertyName)) return null;
            return node.Tag.GetType().GetProperty(DataPropertyName);
        }

        internal object GetValue(TreeNodeAdv node)
        {
            if (VirtualMode)
            {
                NodeControlValueEventArgs e = new NodeControlValueEventArgs(node);
                if (ValueNeeded != null) ValueNeeded(this, e);
                return e.Value;
            }
            PropertyInfo pi = GetProperty(node);
            return pi == null ? null : pi.GetValue(node.Tag, null);
        }

        // A setter's exception comes out as TargetInvocationException; the view shows its message.
        internal void SetValue(TreeNodeAdv node, object value)
        {
            if (VirtualMode)
            {
                if (ValuePushed != null) ValuePushed(this, new NodeControlValueEventArgs(node) { Value = value });
                return;
            }
            PropertyInfo pi = GetProperty(node);
            if (pi != null) pi.SetValue(node.Tag, value, null);
        }
    }

    public abstract class EditableControl : BindableControl
    {
        public bool EditOnClick { get; set; }
        public event CancelEventHandler EditorShowing;

        internal bool OnEditorShowing()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (EditorShowing != null) EditorShowing(this, e);
            return !e.Cancel;
        }

        internal abstract Control CreateEditor(TreeNodeAdv node);
        internal abstract object GetEditorValue(Control editor);
    }

    public abstract class BaseTextControl : EditableControl
    {
        public StringTrimming Trimming { get; set; }
        public event EventHandler<DrawEventArgs> DrawText;

        internal string GetText(TreeNodeAdv node)
        {
            object value = GetValue(node);
            return value == null ? "" : value.ToString();
        }

        internal override int MeasureWidth(TreeNodeAdv node)
        {
            return TextRenderer.MeasureText(GetText(node), Parent.Font).Width;
        }

        internal override void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds, bool selected)
        {
            DrawEventArgs e = new DrawEventArgs(node, selected ? SystemColors.HighlightText : Parent.ForeColor);
            if (DrawText != null) DrawText(this, e);
            using (StringFormat sf = new StringFormat(StringFormatFlags.LineLimit) { Trimming = Trimming, LineAlignment = StringAlignment.Center })
            using (Brush brush = new SolidBrush(Parent.Enabled ? e.TextColor : SystemColors.GrayText))
                g.DrawString(GetText(node), Parent.Font, brush, bounds, sf);
        }
    }

    public class NodeTextBox : BaseTextControl
    {
        internal override Control CreateEditor(TreeNodeAdv node) { return new TextBox { Text = GetText(node) }; }
        internal override object GetEditorValue(Control editor) { return editor.Text; }
    }

    public class NodeComboBox : BaseTextControl
    {
        public NodeComboBox() { DropDownItems = new List<object>(); }

        public List<object> DropDownItems { get; private set; }

        internal override Control CreateEditor(TreeNodeAdv node)
        {
            ComboBox comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            comboBox.Items.AddRange(DropDownItems.ToArray());
            comboBox.SelectedItem = GetValue(node);
            return comboBox;
        }

        internal override object GetEditorValue(Control editor) { return ((ComboBox)editor).SelectedItem; }
    }

    // Flips a bool or CheckState property on click, then raises CheckStateChanged.
    public class NodeCheckBox : BindableControl
    {
        public event EventHandler<TreePathEventArgs> CheckStateChanged;

        private static bool IsChecked(object value)
        {
            return true.Equals(value) || CheckState.Checked.Equals(value);
        }

        internal override int MeasureWidth(TreeNodeAdv node) { return 15; }

        internal override void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds, bool selected)
        {
            ButtonState state = IsChecked(GetValue(node)) ? ButtonState.Checked : ButtonState.Normal;
            if (!EditEnabled || !Parent.Enabled) state |= ButtonState.Inactive;
            ControlPaint.DrawCheckBox(g, bounds.X, bounds.Y + (bounds.Height - 13) / 2, 13, 13, state);
        }

        internal void Toggle(TreeNodeAdv node)
        {
            object value = GetValue(node);
            if (!EditEnabled || !(value is bool || value is CheckState)) return;
            bool check = !IsChecked(value);
            SetValue(node, value is bool ? (object)check : check ? CheckState.Checked : CheckState.Unchecked);
            if (CheckStateChanged != null) CheckStateChanged(this, new TreePathEventArgs(Parent.GetPath(node)));
        }
    }

    public class NodeIcon : BindableControl
    {
        public ImageScaleMode ScaleMode { get; set; }

        protected virtual Image GetIcon(TreeNodeAdv node) { return GetValue(node) as Image; }

        internal override int MeasureWidth(TreeNodeAdv node) { return 16; }

        internal override void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds, bool selected)
        {
            Image image = GetIcon(node);
            if (image != null)
                g.DrawImageUnscaledAndClipped(image, new Rectangle(bounds.X, bounds.Y + (bounds.Height - 16) / 2, Math.Min(16, bounds.Width), 16));
        }
    }

    // The node's state icon, a blank placeholder.
    public class NodeStateIcon : NodeIcon
    {
        private static readonly Image Blank = new Bitmap(16, 16);

        protected override Image GetIcon(TreeNodeAdv node) { return Blank; }
    }
}
