/*
 * Orders tree nodes by Text, ignoring case under the current culture; Descending only negates the
 * result, so equal names stay equal.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Aga.Controls.Tree;

namespace JniorSupportTool.SnapShot
{
    /// <summary>
    /// Orders snapshot nodes by name.
    /// </summary>
    class StringComparer : IComparer
    {
        private SortOrder _sortOrder = SortOrder.Ascending;

        public StringComparer(SortOrder sortOrder)
        {
            _sortOrder = sortOrder;
        }

        public int Compare(object x, object y)
        {
            // Both arguments must be Node; any other type throws InvalidCastException.
            int c = string.Compare(((Node)x).Text, ((Node)y).Text, StringComparison.CurrentCultureIgnoreCase);
            return _sortOrder == SortOrder.Ascending ? c : -c;
        }
    }
}
