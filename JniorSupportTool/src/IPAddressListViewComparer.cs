/*
 * Sorts ListView rows by a four-part dotted number, such as an IP address, in one column. The
 * comparer parses that column of each row into a DottedDecimal, whose CompareTo ranks the parts
 * left to right, and it reverses the result for any order other than ascending.
 */
using System;
using System.Collections;
using System.Windows.Forms;

// A four part dotted decimal value, such as an IP address.
public class DottedDecimal : IComparable
{
    public int[] m_parts = new int[] { -1, -1, -1, -1 };

    public void parse(string s)
    {
        string[] _parts = s.Split('.');
        // Any text past the fourth part is ignored, and a part that TryParse rejects is set to 0.
        for (int i = 0; i <= _parts.Length - 1 && i <= m_parts.Length - 1; i++)
        {
            int.TryParse(_parts[i], out m_parts[i]);
        }
    }

    public int CompareTo(object obj)
    {
        DottedDecimal y = (DottedDecimal)obj;

        for (int i = 0; i <= 3; i++)
        {
            if (m_parts[i] > y.m_parts[i])
            {
                return 1;
            }
            else if (m_parts[i] < y.m_parts[i])
            {
                return -1;
            }
        }
        return 0;
    }
}

internal class DottedDecimalListViewComparer : IComparer
{
    private int m_ColumnNumber;
    private SortOrder m_SortOrder;

    // Class constructor.
    public DottedDecimalListViewComparer(int column_number,
        SortOrder sort_order)
    {
        // Save the sort information.
        m_ColumnNumber = column_number;
        m_SortOrder = sort_order;
    }

    // Compare two ListViewItems.
    public int Compare(object x, object y)
    {
        ListViewItem lvi_x = (ListViewItem)x;
        ListViewItem lvi_y = (ListViewItem)y;

        DottedDecimal x_dd = new DottedDecimal();
        // A missing column leaves every part at -1, so such rows sort first in ascending order.
        if (lvi_x.SubItems.Count > m_ColumnNumber)
        {
            x_dd.parse(lvi_x.SubItems[m_ColumnNumber].Text);
        }

        DottedDecimal y_dd = new DottedDecimal();
        if (lvi_y.SubItems.Count > m_ColumnNumber)
        {
            y_dd.parse(lvi_y.SubItems[m_ColumnNumber].Text);
        }

        // Compare using the selected column.
        if (m_SortOrder == SortOrder.Ascending)
        {
            return x_dd.CompareTo(y_dd);
        }
        else
        {
            return y_dd.CompareTo(x_dd);
        }
    }
}
