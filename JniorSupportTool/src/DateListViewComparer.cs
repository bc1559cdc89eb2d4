/*
 * Sorts ListView rows by the date text in one column. The constructor fixes the column and
 * direction, and each Compare call parses that column of both rows into a DateTime and compares
 * the two values.
 */
using System;
using System.Collections;
using System.Windows.Forms;

// Compare two items in a ListView control.
internal class DateListViewComparer : IComparer
{
    private int m_ColumnNumber;
    private SortOrder m_SortOrder;

    // Class constructor.
    public DateListViewComparer(int column_number,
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
        
        // A row without the column keeps the default DateTime, which equals DateTime.MinValue, so
        // it sorts with unparseable dates as the earliest.
        DateTime x_time = new DateTime();
        if (lvi_x.SubItems.Count > m_ColumnNumber)
        {
            try
            {
                x_time = DateTime.Parse(lvi_x.SubItems[m_ColumnNumber].Text);
            }
            catch (Exception ex)
            {
                    // Text that DateTime.Parse rejects becomes MinValue instead of ending the sort
                    // with an exception.
                    x_time = DateTime.MinValue;
            }
        }
        DateTime y_time = new DateTime();
        if (lvi_y.SubItems.Count > m_ColumnNumber)
        {
            try
            {
                y_time = DateTime.Parse(lvi_y.SubItems[m_ColumnNumber].Text);
            }
            catch (Exception ex)
            {
                y_time = DateTime.MinValue;
            }
        }

        // Compare using the selected column.
        if (m_SortOrder == SortOrder.Ascending)
        {
            return x_time.CompareTo(y_time);
        }
        else
        {
            return y_time.CompareTo(x_time);
        }
    }
}
