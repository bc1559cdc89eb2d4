/*
 * Orders list view items by the text of one column. Each wrapper pairs an item with a column
 * index, and CompareTo and the nested SortComparer compare those sub-item texts the same way.
 * Direction comes from one static flag that the SortComparer constructor sets, so it applies to
 * every wrapper at once.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace JniorSupportTool
{
    public class SortWrapper : IComparable
    {
        internal ListViewItem sortItem;
        internal int sortColumn;
        /// <summary>
        /// Shared by all instances: constructing a new SortComparer changes the direction for every
        /// later comparison, CompareTo included.
        /// </summary>
        public static bool ascending;

        public SortWrapper(ListViewItem Item, int iColumn)
        {
            this.sortItem = Item;
            this.sortColumn = iColumn;
        }

        public string Text
        {
            get
            {
                return sortItem.SubItems[sortColumn].Text;
            }
        }

        /// <summary>
        /// Both items need a sub-item at their column index, and obj must be a SortWrapper, or the
        /// cast or the index throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Lets just be sure.  Little else we could do if not. 
            SortWrapper o = (SortWrapper)obj;

            // The culture-aware string comparison is negated when descending; for example "A"
            // against "B" gives a negative result ascending and a positive one descending.
            string s = this.sortItem.SubItems[this.sortColumn].Text;
            string s2 = o.sortItem.SubItems[o.sortColumn].Text;

            // Do the sort
            int retVal = (s.CompareTo(s2)) * (SortWrapper.ascending ? 1 : -1);

            // Help us keep track of what is being Sorted (for debugging)
            Console.WriteLine(s + (retVal > 0 ? " > " : " < ") + s2);

            return retVal;
        }

        public class SortComparer : IComparer
        {
            // Used for sorting when clicking Headers
            public SortComparer(bool asc)
            {
                // This sets the static flag rather than a field of its own, so the most recently
                // built comparer decides the direction for all.
                SortWrapper.ascending = asc;
            }

            public int Compare(object x, object y)
            {
                // Cast the objects to be compared to SortWrapper objects
                SortWrapper item1 = (SortWrapper)x;
                SortWrapper item2 = (SortWrapper)y;

                // Compare the two items
                string s = item1.sortItem.SubItems[item1.sortColumn].Text;
                string s2 = item2.sortItem.SubItems[item2.sortColumn].Text;

                int retVal = (s.CompareTo(s2)) * (SortWrapper.ascending ? 1 : -1);

                // Write the comparison for debugging
                Console.WriteLine(s + (retVal > 0 ? " > " : " < ") + s2);

                // Equal texts return zero, which the debug line above still prints as " < ".
                return retVal;
            }
        }
    }
}
