using System.Globalization;
using System.Text;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Converter.Tools
{
    public partial class Converter
    {
        /// <summary>
        /// The format of the dates of DTA and OPAE records.
        /// </summary>
        public const string DateTimeFormatString = "yyMMdd";

        /// <summary>
        /// Only the decimal separator is set, because the parse styles below allow no thousands
        /// separators, so a group separator is never read.
        /// </summary>
        private static readonly NumberFormatInfo DtaNumberFormat = new NumberFormatInfo { NumberDecimalSeparator = "," };

        /// <summary>
        /// Parses a DTA amount: digits with a decimal comma ("1234,50").
        /// </summary>
        public static decimal ParseDtaDecimal(string val)
        {
            // Blanks around the amount are allowed, but a sign, a group separator or a dot throws
            // FormatException: "1'234.50" is refused.
            return decimal.Parse(val.ThrowIfNull(nameof(val)), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint, DtaNumberFormat);
        }

        /// <summary>
        /// Parses an OPAE amount: digits with two implied decimals ("0000000012355" is 123.55).
        /// </summary>
        public static decimal ParseOpaeDecimal(string val)
        {
            // NumberStyles.None accepts digits only, with no blanks, sign or point.
            // "0000000012355" gives 12355 × 0.01 = 123.55, and the product always keeps two
            // decimals, so "0000000098000" gives 980.00.
            return decimal.Parse(val.ThrowIfNull(nameof(val)), NumberStyles.None, CultureInfo.InvariantCulture) * 0.01M;
        }

        public static SwiftString1To35 ToSwiftString1To35(string value)
        {
            return new SwiftString1To35(Fit(value, RestrictedString.SwiftCharacters, 35));
        }

        public static ExtendedSwiftString1To16 ToExtendedSwiftString1To16(string value)
        {
            return new ExtendedSwiftString1To16(Fit(value, RestrictedString.ExtendedSwiftCharacters, 16));
        }

        public static ExtendedSwiftString1To34 ToExtendedSwiftString1To34(string value)
        {
            return new ExtendedSwiftString1To34(Fit(value, RestrictedString.ExtendedSwiftCharacters, 34));
        }

        public static ExtendedSwiftString1To35 ToExtendedSwiftString1To35(string value)
        {
            return new ExtendedSwiftString1To35(Fit(value, RestrictedString.ExtendedSwiftCharacters, 35));
        }

        public static ExtendedSwiftString1To70 ToExtendedSwiftString1To70(string value)
        {
            return new ExtendedSwiftString1To70(Fit(value, RestrictedString.ExtendedSwiftCharacters, 70));
        }

        public static ExtendedSwiftString1To140 ToExtendedSwiftString1To140(string value)
        {
            return new ExtendedSwiftString1To140(Fit(value, RestrictedString.ExtendedSwiftCharacters, 140));
        }

        public static ExtendedSwiftString27 ToExtendedSwiftString27(string value)
        {
            return new ExtendedSwiftString27(Fit(value, RestrictedString.ExtendedSwiftCharacters, 27));
        }

        /// <summary>
        /// Makes a text fit a type: a character outside the set becomes its letter without accent where that is
        /// in the set, else a dot; the text past the length is cut.
        /// </summary>
        private static string Fit(string value, string characters, int maxLength)
        {
            var result = new StringBuilder();
            foreach (char c in value.ThrowIfNull(nameof(value)))
            {
                // Checked before appending, and each character appends exactly one, so the result
                // never exceeds maxLength.
                if (result.Length == maxLength)
                {
                    break;
                }

                // FormD splits an accented letter into its base letter and its marks, so [0] is
                // the base: 'ü' gives 'u'. A letter without a decomposition gives itself.
                char letter = c.ToString().Normalize(NormalizationForm.FormD)[0];
                // A character already in the set is kept, so the extended set keeps "Zürich & Cie"
                // while the SWIFT set gives "Zurich . Cie".
                result.Append(characters.IndexOf(c) >= 0 ? c : characters.IndexOf(letter) >= 0 ? letter : '.');
            }

            return result.ToString();
        }
    }
}
