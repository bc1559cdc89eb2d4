using System.Collections;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Orders list view rows by the column SortColumn, as AlphaNumericListViewComparer compares them.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        public int SortColumn { get; set; }
        public SortOrder Order { get; set; }

        public int Compare(object x, object y)
        {
            if (Order == SortOrder.None)
                return 0;
            return new AlphaNumericListViewComparer(SortColumn, Order).Compare(x, y);
        }
    }
}
