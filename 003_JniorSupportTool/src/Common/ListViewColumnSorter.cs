using System.Collections;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Orders list view rows by the text of the column SortColumn, ignoring case.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        public int SortColumn { get; set; }
        public SortOrder Order { get; set; }

        public int Compare(object x, object y)
        {
            if (Order == SortOrder.None)
                return 0;
            int result = CaseInsensitiveComparer.Default.Compare(((ListViewItem)x).SubItems[SortColumn].Text, ((ListViewItem)y).SubItems[SortColumn].Text);
            return Order == SortOrder.Ascending ? result : -result;
        }
    }
}
