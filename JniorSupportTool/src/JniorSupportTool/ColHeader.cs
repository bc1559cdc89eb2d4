/*
 * Defines a list view column header that also carries its own sort direction flag, set by the
 * constructor.
 */
using System.Windows.Forms;

namespace JniorSupportTool
{
    //Used for the tag sorter list view
    public class ColHeader : ColumnHeader
    {
        /// <summary>
        /// Kept per header, unlike the static flag in SortWrapper.
        /// </summary>
        public bool ascending;          // Used for sorting
        public ColHeader(string text, int width, HorizontalAlignment align, bool asc)
        {
            // Sets various properties
            // Note that the width is a property of ColumnHeader
            this.Text = text;
            this.Width = width;
            this.TextAlign = align;
            this.ascending = asc;
        }
    }
}
