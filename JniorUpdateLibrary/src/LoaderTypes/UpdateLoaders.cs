/*
 * Supplies two type converters for property-grid style editing. RegistryOptionConverter limits a
 * string property to a closed pick list of "Merge" and "Replace". YesNoConverter shows a boolean
 * as "No" or "Yes" and parses those two words back, passing anything else to the standard boolean
 * converter.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Ports;
using JniorUpdateLibrary.FTP;
using Evraria;

namespace JniorUpdateLibrary.LoaderTypes
{
    class RegistryOptionConverter : StringConverter
    {
        /// <summary>
        /// MERGE and REPLACE are static, so they are set when the type is first used, before any
        /// instance exists; this list therefore always holds both names.
        /// </summary>
        private string[] values = {MERGE, REPLACE};

        public static string MERGE = "Merge";
        public static string REPLACE = "Replace";

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Returning true makes the list exclusive, so the editor accepts only these values and not
        /// free text.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
        { 
            return new TypeConverter.StandardValuesCollection(values); 
        } 
    }

    class YesNoConverter : BooleanConverter {
        /// <summary>
        /// Index 0 is false and index 1 is true, so ConvertTo can index by the bool and ConvertFrom
        /// can test each slot.
        /// </summary>
        private string[] values = { "No", "Yes" };
        
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, 
            object value, Type destinationType)
        {
            if (value is bool && destinationType == typeof(string)) {
                return values[((bool)value) ? 1 : 0];
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            string s = value as string;

            // The match is exact and case-sensitive; any other string, or a non-string value (s is
            // then null), is handed to the base BooleanConverter.
            if (values[0] == s)
                return false;
            else if (values[1] == s)
                return true;
            else
                return base.ConvertFrom(context, culture, value);
        }
  
    }
}
