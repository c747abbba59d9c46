/*
 * Wraps schema-restricted text in small value types that validate once, in the constructor, and
 * throw ArgumentException on failure, so the Value of any instance already fits its rule. One base
 * constructor checks a length range and a character set, the other a regular expression; each
 * subclass only supplies its own limits. Iban adds a check-digit test through IbanChecker, and
 * Date holds a calendar day.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Common.Support.Extensions;

namespace Quanotra.Pain.Generator.Tools
{
    /// <summary>
    /// A text that the pain.001 schema restricts in length and characters; it throws on a text outside them.
    /// </summary>
    public abstract class RestrictedString
    {
        /// <summary>
        /// The Swift character set (MsgId, PmtInfId, InstrId, EndToEndId, ISR reference).
        /// </summary>
        public const string SwiftCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+?/-:().,' ";

        /// <summary>
        /// The extended character set of the Swiss schema (names, addresses, communications).
        /// </summary>
        public const string ExtendedSwiftCharacters = SwiftCharacters + "`;*[]{}\\´~!\"#%&<>÷=@_$£àáâäçèéêëìíîïñòóôöùúûüýßÀÁÂÄÇÈÉÊËÌÍÎÏÒÓÔÖÙÚÛÜÑ";

        protected RestrictedString(string value, int minLength, int maxLength, string characters)
        {
            value.ThrowIfNull(nameof(value));
            if (value.Length < minLength || value.Length > maxLength)
            {
                throw new ArgumentException($"'{value}' must have {minLength} to {maxLength} characters");
            }

            // A single character missing from the set fails the whole value, so a tab or a line
            // break is rejected.
            if (value.Any(c => characters.IndexOf(c) < 0))
            {
                throw new ArgumentException($"'{value}' has a character outside its set");
            }

            Value = value;
        }

        protected RestrictedString(string value, string pattern, string name)
        {
            // A null value fails here with the same message instead of being passed to
            // Regex.IsMatch.
            if (value == null || !Regex.IsMatch(value, pattern))
            {
                throw new ArgumentException($"'{value}' is not a valid {name}");
            }

            Value = value;
        }

        public string Value { get; }
    }

    public sealed class SwiftString1To35 : RestrictedString
    {
        public SwiftString1To35(string value) : base(value, 1, 35, SwiftCharacters) { }
    }

    public sealed class ExtendedSwiftString1To16 : RestrictedString
    {
        public ExtendedSwiftString1To16(string value) : base(value, 1, 16, ExtendedSwiftCharacters) { }
    }

    public sealed class ExtendedSwiftString1To34 : RestrictedString
    {
        public ExtendedSwiftString1To34(string value) : base(value, 1, 34, ExtendedSwiftCharacters) { }
    }

    public sealed class ExtendedSwiftString1To35 : RestrictedString
    {
        public ExtendedSwiftString1To35(string value) : base(value, 1, 35, ExtendedSwiftCharacters) { }
    }

    public sealed class ExtendedSwiftString1To70 : RestrictedString
    {
        public ExtendedSwiftString1To70(string value) : base(value, 1, 70, ExtendedSwiftCharacters) { }
    }

    public sealed class ExtendedSwiftString1To140 : RestrictedString
    {
        public ExtendedSwiftString1To140(string value) : base(value, 1, 140, ExtendedSwiftCharacters) { }
    }

    /// <summary>
    /// An IS bank code line: exactly 27 characters.
    /// </summary>
    public sealed class ExtendedSwiftString27 : RestrictedString
    {
        /// <summary>
        /// Minimum and maximum are both 27, so any shorter or longer code line throws.
        /// </summary>
        public ExtendedSwiftString27(string value) : base(value, 27, 27, ExtendedSwiftCharacters) { }
    }

    public sealed class Iban : RestrictedString
    {
        /// <summary>
        /// The base constructor checks the pattern first, so a malformed value throws "not a valid
        /// IBAN" before the check digits are tested.
        /// </summary>
        public Iban(string value) : base(value, "^[A-Z]{2}[0-9]{2}[A-Z0-9]{1,30}$", "IBAN")
        {
            if (!IbanChecker.IsIban(value))
            {
                throw new ArgumentException($"'{value}' has wrong IBAN check digits");
            }
        }
    }

    public sealed class Bic : RestrictedString
    {
        /// <summary>
        /// Accepts eight or eleven characters: six letters, two location characters and an optional
        /// three-character branch code.
        /// </summary>
        public Bic(string value) : base(value, "^[A-Z]{6}[A-Z2-9][A-NP-Z0-9]([A-Z0-9]{3})?$", "BIC") { }
    }

    public sealed class CountryCode : RestrictedString
    {
        public CountryCode(string value) : base(value, "^[A-Z]{2}$", "country code") { }
    }

    public sealed class CurrencyCode : RestrictedString
    {
        public CurrencyCode(string value) : base(value, "^[A-Z]{3}$", "currency code") { }
    }

    /// <summary>
    /// A calendar date, such as the requested execution date.
    /// </summary>
    public sealed class Date
    {
        public Date(DateTime value)
        {
            // The time of day is dropped, so 14:30 on a given day becomes midnight of that day.
            Value = value.Date;
        }

        internal DateTime Value { get; }
    }

    public static class IbanChecker
    {
        /// <summary>
        /// Tells whether the text is an IBAN: country, check digits and BBAN, with the check digits of ISO 13616.
        /// </summary>
        public static bool IsIban(string value)
        {
            if (value == null || !Regex.IsMatch(value, "^[A-Z]{2}[0-9]{2}[A-Z0-9]{1,30}$"))
            {
                return false;
            }

            // Instead of building one long number, only the remainder modulo 97 is kept as digits
            // are appended, so it stays below 97 and never overflows.
            int remainder = 0;
            // The first four characters, the country code and the check digits, are moved to the
            // end.
            foreach (char c in value.Substring(4) + value.Substring(0, 4))
            {
                // A digit adds one decimal place and a letter two, with A standing for 10 up to Z
                // for 35. For "AB12C", the rearranged "CAB12" gives the remainders 12, 46, 52, 36
                // and 71.
                remainder = char.IsDigit(c) ? (remainder * 10 + (c - '0')) % 97 : (remainder * 100 + (c - 'A' + 10)) % 97;
            }

            // A remainder of 1 means the check digits fit; the example above ends at 71 and so
            // fails.
            return remainder == 1;
        }
    }
}
