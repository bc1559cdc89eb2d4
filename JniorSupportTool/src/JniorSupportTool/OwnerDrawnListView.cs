using System.Drawing;
using System.Windows.Forms;

namespace JniorSupportTool
{
    /// <summary>
    /// A details list view whose rows are painted by DrawItem; the column headers are drawn as usual.
    /// </summary>
    public class OwnerDrawnListView : ListView
    {
        public OwnerDrawnListView()
        {
            View = View.Details;
            FullRowSelect = true;
            OwnerDraw = true;
        }

        /// <summary>
        /// Paints the row at index, all of its cells.
        /// </summary>
        protected new virtual void DrawItem(Graphics g, int index)
        {
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            DrawItem(e.Graphics, e.ItemIndex);
            base.OnDrawItem(e);
        }
    }
}
