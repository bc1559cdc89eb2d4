using System;
using System.Collections.Generic;

/// <summary>
/// Orders recent-host entries ("host:port", with " *" for TLS) by their address with DottedDecimal; entries
/// with equal addresses, and names that are not addresses, fall back to ordinal text order.
/// </summary>
public class IPAddressComparer : IComparer<string>
{
    public int Compare(string x, string y)
    {
        int result = Address(x).CompareTo(Address(y));
        return result != 0 ? result : String.CompareOrdinal(x, y);
    }

    private static DottedDecimal Address(string entry)
    {
        DottedDecimal address = new DottedDecimal();
        address.parse(entry.Split(':', ' ')[0]);
        return address;
    }
}
