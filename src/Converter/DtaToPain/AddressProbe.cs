/*
 * Classifies an address line by its shape alone: IsCountryCode accepts exactly two upper-case
 * characters, and IsZipPrefixCountry accepts text that starts with two upper-case characters
 * followed by a hyphen.
 */
using System.Linq;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public static class AddressProbe
    {
        public static bool IsCountryCode(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            else if (address.Length != 2)
            {
                return false;
            }

            // For example "CH" passes, while "Ch" or "C1" fails because not every character is
            // upper case.
            return address.All(x => char.IsUpper(x));
        }

        public static bool IsZipPrefixCountry(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            else if (address.Length < 3 || address[2] != '-')
            {
                return false;
            }

            // For example "CH-8000" passes; nothing after the hyphen is checked.
            return char.IsUpper(address[0]) && char.IsUpper(address[1]);
        }
    }
}
