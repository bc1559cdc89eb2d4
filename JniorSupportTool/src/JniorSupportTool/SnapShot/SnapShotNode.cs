/*
 * Sort comparers and a tree node for a snapshot list shown through the Aga.Controls tree model.
 * `SnapshotNode` holds date and size text and calls `NotifyModel` on each change so views refresh.
 * `DateComparer` and `SizeComparer` parse that text to order nodes in the chosen direction. They
 * treat any pair that fails to cast or parse as equal.
 */
using Aga.Controls.Tree;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace JniorSupportTool.SnapShot
{
    class DateComparer : IComparer
    {
        private SortOrder _sortOrder = SortOrder.Ascending;

        public DateComparer(SortOrder sortOrder)
        {
            _sortOrder = sortOrder;
        }

        public int Compare(object x, object y)
        {
            try
            {
                SnapshotNode sn1 = (SnapshotNode)x;
                SnapshotNode sn2 = (SnapshotNode)y;

                DateTime t1 = DateTime.Parse(sn1.Date);
                DateTime t2 = DateTime.Parse(sn2.Date);
                // Descending order swaps the operands instead of negating the result; dates parse
                // with the current culture.
                return _sortOrder == SortOrder.Ascending ? t1.CompareTo(t2) : t2.CompareTo(t1);
            }
            catch (Exception) { return 0; }
        }
    }

    public class SizeComparer : IComparer
    {
        private SortOrder _sortOrder = SortOrder.Ascending;

        public SizeComparer(SortOrder sortOrder)
        {
            _sortOrder = sortOrder;
        }

        public int Compare(object x, object y)
        {
            try
            {
                SnapshotNode sn1 = (SnapshotNode)x;
                SnapshotNode sn2 = (SnapshotNode)y;

                // Only the number before the first space is compared, so "2 KB" against "1 MB"
                // compares 2 with 1 and units are not taken into account; text without a space
                // throws, and the pair compares as equal.
                double s1 = double.Parse(sn1.Size.Substring(0, sn1.Size.IndexOf(' ')));
                double s2 = double.Parse(sn2.Size.Substring(0, sn2.Size.IndexOf(' ')));

                return _sortOrder == SortOrder.Ascending ? s1.CompareTo(s2) : s2.CompareTo(s1);
            }
            catch (Exception) { return 0; }
        }
    }

    class SnapshotNode : Node
    {
        string _date = null;
        string _size = null;
        public SnapshotNode(string name)
        {
            Text = name;
            // Notifies the model after Text is set, so a view attached to the model refreshes the
            // new node.
            NotifyModel();
        }

        public string Date
        {
            get { return _date; }
            set
            {
                _date = value;
                NotifyModel();
            }
        }

        public string Size
        {
            get { return _size; }
            set
            {
                _size = value;
                NotifyModel();
            }
        }

        public override bool IsLeaf
        {
            get
            {
                // A node counts as a leaf only while it has no children, so adding a child turns
                // it into an expandable node.
                return Nodes.Count == 0;
            }
        }
    }
}
