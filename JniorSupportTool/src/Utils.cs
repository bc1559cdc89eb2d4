/*
 * Two helpers: one dumps an object's type and component-model properties as text, and one builds
 * and shows a modal single-line input dialog. The dialog returns the button pressed and writes the
 * edited text back through the ref argument.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.ComponentModel;
using System.Drawing;

class Utils
{
    //prints the type and all properties of an object
    public static string PrintObject(object obj)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Type=" + obj.GetType().ToString());
        // TypeDescriptor is used, so custom type descriptors and converters decide which
        // properties appear; each is written as an indented name=value line.
        foreach (PropertyDescriptor pr in TypeDescriptor.GetProperties(obj))
        {
            string name = pr.Name;
            object val = pr.GetValue(obj);
            sb.AppendLine(String.Format("   {0}={1}",name,val));
        }
        return (sb.ToString());
    }


    public static DialogResult InputBox(string title, string promptText, ref string value)
    {
        Form form = new Form();
        Label label = new Label();
        TextBox textBox = new TextBox();
        Button buttonOk = new Button();
        Button buttonCancel = new Button();

        form.Text = title;
        label.Text = promptText;
        textBox.Text = value;

        buttonOk.Text = "OK";
        buttonCancel.Text = "Cancel";
        buttonOk.DialogResult = DialogResult.OK;
        buttonCancel.DialogResult = DialogResult.Cancel;

        label.SetBounds(9, 20, 372, 13);
        textBox.SetBounds(12, 36, 372, 20);
        buttonOk.SetBounds(228, 72, 75, 23);
        buttonCancel.SetBounds(309, 72, 75, 23);

        label.AutoSize = true;
        textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
        buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

        // The layout is built at 396 wide first, then resized once label.Right is known; the right
        // anchors then shift the buttons and stretch the textbox, so a 250-wide label gives a
        // 300-wide form.
        form.ClientSize = new Size(396, 107);
        form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
        form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
        form.FormBorderStyle = FormBorderStyle.FixedDialog;
        form.StartPosition = FormStartPosition.CenterScreen;
        form.MinimizeBox = false;
        form.MaximizeBox = false;
        form.AcceptButton = buttonOk;
        form.CancelButton = buttonCancel;

        DialogResult dialogResult = form.ShowDialog();
        // value is overwritten even on Cancel, so callers check the returned result before using
        // it.
        value = textBox.Text;
        return dialogResult;
    }

    // drops a time zone name at the end of a time, e.g. "01/15/24 10:11:12.345 EST", so that
    // DateTime.Parse reads it as the unit's own time
    public static string ReplaceTimezoneWithNoOffset(string time)
    {
        int index = time.LastIndexOf(' ');
        if (index != -1 && System.Text.RegularExpressions.Regex.IsMatch(time.Substring(index + 1), "^[A-Za-z]{3,}$"))
            return time.Substring(0, index);
        return time;
    }

    // the class and method that called this one
    public static string GetCurrentLocation()
    {
        System.Reflection.MethodBase method = new System.Diagnostics.StackFrame(1).GetMethod();
        return method.DeclaringType.Name + "." + method.Name;
    }
}
