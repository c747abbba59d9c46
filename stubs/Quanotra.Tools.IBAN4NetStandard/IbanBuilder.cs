// Stand-in for the maker's IBAN library (Quanotra.Tools.IBAN4NetStandard), which no registry serves:
// builds the IBAN of a Swiss or Liechtenstein account, the only countries PainConverter asks for.
using System;
using System.Numerics;

namespace Quanotra.Tools.IBAN4NetStandard
{
    public sealed class CountryCode
    {
        private CountryCode(string alpha2)
        {
            Alpha2 = alpha2;
        }

        public string Alpha2 { get; }

        public static CountryCode GetCountryCode(string code)
        {
            if (code != "CH" && code != "LI")
            {
                throw new NotSupportedException($"No BBAN structure for country {code}");
            }

            return new CountryCode(code);
        }
    }

    public sealed class Iban
    {
        internal Iban(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public sealed class IbanBuilder
    {
        private string accountNumber;
        private string bankCode;
        private CountryCode countryCode;

        public IbanBuilder AccountNumber(string accountNumber)
        {
            this.accountNumber = accountNumber;
            return this;
        }

        public IbanBuilder BankCode(string bankCode)
        {
            this.bankCode = bankCode;
            return this;
        }

        public IbanBuilder CountryCode(CountryCode countryCode)
        {
            this.countryCode = countryCode;
            return this;
        }

        /// <summary>
        /// Builds the IBAN: a Swiss BBAN is the 5-digit bank code and the 12-character account, each padded
        /// with zeros on the left; the check digits follow ISO 13616 (98 less the remainder modulo 97).
        /// </summary>
        public Iban Build()
        {
            if (countryCode == null || string.IsNullOrWhiteSpace(bankCode) || string.IsNullOrWhiteSpace(accountNumber)
                || bankCode.Trim().Length > 5 || accountNumber.Trim().Length > 12)
            {
                throw new FormatException("Invalid bank code or account number");
            }

            string bban = (bankCode.Trim().PadLeft(5, '0') + accountNumber.Trim().PadLeft(12, '0')).ToUpperInvariant();
            string digits = "";
            foreach (char c in bban + countryCode.Alpha2 + "00")
            {
                if (!char.IsAsciiLetterOrDigit(c))
                {
                    throw new FormatException("Invalid bank code or account number");
                }

                digits += char.IsAsciiDigit(c) ? c.ToString() : (c - 'A' + 10).ToString();
            }

            int check = 98 - (int)(BigInteger.Parse(digits) % 97);
            return new Iban(countryCode.Alpha2 + check.ToString("00") + bban);
        }
    }
}
