/*
 * Tests whether a string parses as a double, in any number style, using invariant-culture
 * formatting.
 */
using System;
using System.Globalization;

namespace Common
{
    public class Validation
    {
		public static bool IsNumeric( string numberString ) 
        {
            double d;
            return Double.TryParse(numberString, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out d);
		}
    }
}
