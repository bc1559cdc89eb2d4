/*
 * The converter and editor named on the lists of remote file patterns: a list shows as its
 * entries joined by ", " and is edited one entry a line.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;

namespace JniorUpdateLibrary.LoaderTypes
{
    /// <summary>
    /// Handles only string arrays going to string, so {"a", "b"} shows as "a, b". Every other
    /// conversion, including the way back from a string, goes to the base converter.
    /// </summary>
    class StringArrayConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is string[])
                return String.Join(", ", (string[])value);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    class MultiLineEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (Form form = new Form())
            {
                TextBox textBox = new TextBox();
                textBox.Multiline = true;
                textBox.Dock = DockStyle.Fill;
                // A value that is not a string array gives null here, which leaves the box empty.
                textBox.Lines = value as string[];
                Button ok = new Button();
                ok.Text = "OK";
                ok.Dock = DockStyle.Bottom;
                ok.DialogResult = DialogResult.OK;
                form.Text = "Edit one entry a line";
                form.Controls.AddRange(new Control[] { textBox, ok });
                // Any close other than OK returns the old value untouched. Blank lines are
                // dropped, so an empty box gives an empty array rather than null, and both CRLF
                // and a bare LF separate entries.
                if (form.ShowDialog() == DialogResult.OK)
                    return textBox.Text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            return value;
        }
    }
}
