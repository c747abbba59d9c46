/*
 * The date-parsing overloads funnel into one exact parse, defaulting to the invariant culture and
 * the class's DateTimeFormatString. The input passes through ThrowIfNull before parsing, and a
 * string that does not match the format makes ParseExact throw FormatException. IsNullOrWhiteSpace
 * also treats NUL characters as blank, for NUL-padded fixed-width fields.
 */
using System;
using System.Globalization;
using Quanotra.Common.Support.Extensions;

namespace Quanotra.Pain.Converter.Tools
{
    public partial class Converter
    {
        public static DateTime ParseDateTime(string val, string format, CultureInfo provider)
        {
            return DateTime.ParseExact(val.ThrowIfNull(nameof(val)), format, provider);
        }

        public static DateTime ParseDateTime(string val, string format)
        {
            return ParseDateTime(val, format, CultureInfo.InvariantCulture);
        }

        public static DateTime ParseDateTime(string val, CultureInfo provider)
        {
            return ParseDateTime(val, DateTimeFormatString, provider);
        }

        public static DateTime ParseDateTime(string val)
        {
            return ParseDateTime(val, CultureInfo.InvariantCulture);
        }

        public static bool IsNullOrWhiteSpace(string value)
        {
            if (value == null)
            {
                return true;
            }

            foreach (char c in value)
            {
                // Unlike string.IsNullOrWhiteSpace, this treats '\0' as blank, so "\0\0 " and ""
                // both return true.
                if (!(char.IsWhiteSpace(c) || c == '\0'))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
