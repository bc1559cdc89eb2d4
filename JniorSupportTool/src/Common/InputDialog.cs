using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Asks for one line of text; Value holds the text shown first and, after OK, the text entered.
    /// </summary>
    public class InputDialog
    {
        public string Value { get; set; }

        public DialogResult ShowDialog(IWin32Window owner, string title, string prompt)
        {
            string value = Value;
            DialogResult result = Utils.InputBox(title, prompt, ref value);
            if (result == DialogResult.OK)
                Value = value;
            return result;
        }
    }
}
