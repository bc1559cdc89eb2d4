using System.Drawing;
using System.Windows.Forms;

namespace SplitButtonDemo
{
    /// <summary>
    /// A button that drops its ContextMenuStrip down below itself when clicked.
    /// The image names are keys into the button's ImageList for each of its states.
    /// </summary>
    public class SplitButton : Button
    {
        public bool AlwaysDropDown { get; set; }
        public string ClickedImage { get; set; }
        public string DisabledImage { get; set; }
        public string FocusedImage { get; set; }
        public string HoverImage { get; set; }
        public string NormalImage { get; set; }

        protected override void OnClick(System.EventArgs e)
        {
            if (AlwaysDropDown && ContextMenuStrip != null)
                ContextMenuStrip.Show(this, new Point(0, Height));
            else
                base.OnClick(e);
        }
    }
}
