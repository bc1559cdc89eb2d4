/*
 * Orders list-view rows by the text in one column, ascending or descending. Strings starting with
 * "v" go through JanosVersion, plain dotted numbers through System.Version, and mixed pairs
 * and text that is not a version through string comparison.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Evraria;

/// <summary>
/// A simple version comparer for list view sorting. can handle both janos version numbers and dynamic module 
/// version numbers
/// </summary>
public class AlphaNumericListViewComparer : IComparer
{
    private int m_ColumnNumber;
    private SortOrder m_SortOrder;

    public AlphaNumericListViewComparer(int column_number, SortOrder sort_order)
    {
        m_ColumnNumber = column_number;
        m_SortOrder = sort_order;
    }

    public int Compare(object x, object y)
    {
        string str1 = ((ListViewItem)x).SubItems[m_ColumnNumber].Text;
        string str2 = ((ListViewItem)y).SubItems[m_ColumnNumber].Text;
        try
        {
            // Both sides must start with "v" for a version comparison; "v1.4" against "1.4" falls
            // to the text branch below.
            if (str1.StartsWith("v") && str2.StartsWith("v"))
            {
                var janosVersion1 = new JanosVersion(str1);
                var janosVersion2 = new JanosVersion(str2);
                if (m_SortOrder == SortOrder.Ascending)
                    return janosVersion1.CompareTo(janosVersion2);
                else
                    return janosVersion2.CompareTo(janosVersion1);
            }
            else if (!str1.StartsWith("v") && !str2.StartsWith("v"))
            {
                // Text that is not two to four dotted numbers, such as an empty cell, throws here.
                var dynamicModuleVersion1 = new Version(str1);
                var dynamicModuleVersion2 = new Version(str2);
                if (m_SortOrder == SortOrder.Ascending)
                    return dynamicModuleVersion1.CompareTo(dynamicModuleVersion2);
                else
                    return dynamicModuleVersion2.CompareTo(dynamicModuleVersion1);
            }
            else
            {
                if (m_SortOrder == SortOrder.Ascending)
                    return str1.CompareTo(str2);
                else
                    return str2.CompareTo(str1);
            }
            
        }
        catch (Exception)
        {
            // Text that is not a version, such as a host name, is ordered as text.
            return m_SortOrder == SortOrder.Ascending ? str1.CompareTo(str2) : str2.CompareTo(str1);
        }
    }
}
