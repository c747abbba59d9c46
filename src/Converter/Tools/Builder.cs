using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;
using BankAccount = Quanotra.Pain.Generator.CreditTransfer.BankAccount;
using PostalAccount = Quanotra.Pain.Generator.CreditTransfer.PostalAccount;

namespace Quanotra.Pain.Converter.Tools
{
    /// <summary>
    /// Turns the raw strings read from input records into the generator's typed values. Checking
    /// beyond what is done here is left to the Converter methods and constructors called.
    /// </summary>
    public static class Builder
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static ExtendedSwiftString1To70 GetName(string name)
        {
            return Converter.ToExtendedSwiftString1To70(name);
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <param name="address">The address.
        /// Contains one element if only town information is known.
        /// Contains two elements if only street and town information is known.
        /// Contains three elements if street, town and country information is known.
        /// </param>
        /// <param name="country">Expected country code</param>
        /// <returns></returns>
        public static UnstructuredAddress GetAddress(IEnumerable<string> address, string country)
        {
            // A null sequence is rejected before it is enumerated. The lines are copied once, so
            // the checks and the switch see the same list.
            address.ThrowIfNull(nameof(address));

            var addressLines = address.ToList();

            // Null lines are rejected before counting, and only one to three lines are accepted.
            if (addressLines.Any(l => l == null))
            {
                throw new ArgumentException("Invalid address");
            }

            if (addressLines.Count < 1 || addressLines.Count > 3)
            {
                throw new ArgumentException("Invalid address");
            }

            string street;
            string town;

            // One line becomes the street with no town. Two lines are taken as street and town as
            // given.
            switch (addressLines.Count)
            {
                case 1:
                    street = addressLines[0];
                    town = null;
                    break;
                case 2:
                    street = addressLines[0];
                    town = addressLines[1];
                    break;
                case 3:
                    // A third line equal to the expected country is dropped. Otherwise the first
                    // two lines are joined as the street and the third is the town. For example,
                    // ["Hauptstr. 5", "Postfach", "CH-8001 Zürich"] with "CH" gives the street
                    // "Hauptstr. 5 Postfach".
                    if (addressLines[2] == country)
                    {
                        street = addressLines[0];
                        town = addressLines[1];
                    }
                    else
                    {
                        street = addressLines[0] + " " + addressLines[1];
                        town = addressLines[2];
                    }

                    break;
                default:
                    throw new ArgumentException("Invalid address");
            }

            if (town != null)
            {
                // A "CC-" prefix of the expected country is cut, so "CH-8001 Zürich" with "CH"
                // gives "8001 Zürich". The length check keeps at least one character after the
                // prefix. A town that is just the country code is emptied.
                if (town.Length > 3 && town[2] == '-' && town.StartsWith(country))
                {
                    town = town.Substring(3);
                }
                else if (town == country)
                {
                    town = "";
                }

                // One leading dot is removed before the spaces are trimmed, so ". Bern" becomes
                // "Bern", while " .Bern" keeps its dot.
                if (town.StartsWith("."))
                {
                    town = town.Substring(1);
                }

                town = town.TrimStart();

                // An emptied town is passed on as null, so no empty string reaches the converter.
                if (town.Length == 0)
                {
                    town = null;
                }
            }

            var extendedStreet = Converter.ToExtendedSwiftString1To70(street);
            // The street is always converted, while a town removed by the cleanup above is left
            // out.
            var extendedTown = town != null ? Converter.ToExtendedSwiftString1To70(town) : null;

            return new UnstructuredAddress(GetCountryCode(country), extendedStreet, extendedTown);
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <param name="postcode">The postcode.</param>
        /// <param name="townName">Name of the town.</param>
        /// <param name="country">Country code</param>
        /// <returns></returns>
        public static Address GetAddress(string postcode, string townName, string country)
        {
            // Only CH and LI get a structured address, with postcode and town kept apart, and the
            // country match is case-sensitive. Elsewhere both are joined into one line; for
            // example "10115" and "Berlin" give "10115 Berlin".
            if (country == "CH" || country == "LI")
            {
                var extendedPostcode = Converter.ToExtendedSwiftString1To16(postcode);
                // In the structured form the postcode goes through the 1-to-16 converter and the
                // town through the 1-to-35 converter.
                var extendedTown = Converter.ToExtendedSwiftString1To35(townName);
                return new StructuredAddress(GetCountryCode(country), extendedPostcode, extendedTown);
            }
            else
            {
                var extendedTown = Converter.ToExtendedSwiftString1To70(postcode + " " + townName);
                return new UnstructuredAddress(GetCountryCode(country), extendedTown);
            }
        }

        /// <summary>
        /// Gets the iban account.
        /// </summary>
        /// <param name="iban">The iban.</param>
        /// <returns></returns>
        public static IbanAccount GetIbanAccount(string iban)
        {
            return new IbanAccount(new Iban(iban));
        }

        /// <summary>
        /// Gets the bank account.
        /// </summary>
        /// <param name="accountNumber">The account number (bank account number).</param>
        /// <returns></returns>
        public static BankAccount GetBankAccount(string accountNumber)
        {
            return new BankAccount(Converter.ToExtendedSwiftString1To34(accountNumber));
        }

        /// <summary>
        /// Gets the postal account.
        /// </summary>
        /// <param name="accountNumber">The account number (postal account number).</param>
        /// <returns></returns>
        public static PostalAccount GetPostalAccount(string accountNumber)
        {
            return new PostalAccount(Converter.ToExtendedSwiftString1To34(accountNumber));
        }

        /// <summary>
        /// Get is bank code line account.
        /// </summary>
        /// <param name="codeLine">The code line.</param>
        /// <returns></returns>
        public static IsBankCodeLine GetIsBankCodeLineAccount(string codeLine)
        {
            return new IsBankCodeLine(Converter.ToExtendedSwiftString27(codeLine));
        }

        /// <summary>
        /// Gets the isr account.
        /// </summary>
        /// <param name="accountNumber">The account number.</param>
        /// <returns></returns>
        public static IsrAccount GetIsrAccount(string accountNumber)
        {
            return new IsrAccount(Converter.ToExtendedSwiftString1To34(accountNumber));
        }

        /// <summary>
        /// Gets the is bank account.
        /// </summary>
        /// <param name="accountNumber">The account number (iban, bank account #, or ISR code line).</param>
        /// <returns></returns>
        public static IsBankAccount GetIsBankAccount(string accountNumber)
        {
            // The IBAN test comes first, so a 27-character IBAN stays an IBAN. Any other string of
            // exactly 27 characters is taken as an ISR code line, and everything else as a bank
            // account number.
            if (IbanChecker.IsIban(accountNumber))
            {
                return GetIbanAccount(accountNumber);
            }
            else if (accountNumber.Length == 27)
            {
                return GetIsBankCodeLineAccount(accountNumber);
            }
            else
            {
                return GetBankAccount(accountNumber);
            }
        }

        /// <summary>
        /// Gets the domestic account.
        /// </summary>
        /// <param name="accountNumber">The account number.</param>
        /// <returns></returns>
        public static DomesticAccount GetDomesticAccount(string accountNumber)
        {
            // Anything that is not a valid IBAN is passed on as a bank account number.
            if (IbanChecker.IsIban(accountNumber))
            {
                return GetIbanAccount(accountNumber);
            }
            else
            {
                return GetBankAccount(accountNumber);
            }
        }

        /// <summary>
        /// Gets the international account.
        /// </summary>
        /// <param name="accountNumber">The account number.</param>
        /// <returns></returns>
        public static InternationalAccount GetInternationalAccount(string accountNumber)
        {
            // The same rule applies as for domestic accounts: non-IBAN input becomes a bank
            // account number.
            if (IbanChecker.IsIban(accountNumber))
            {
                return GetIbanAccount(accountNumber);
            }
            else
            {
                return GetBankAccount(accountNumber);
            }
        }

        /// <summary>
        /// Gets the bic.
        /// </summary>
        /// <param name="bic">The bic.</param>
        /// <returns></returns>
        public static Bic GetBic(string bic)
        {
            return new Bic(bic);
        }

        /// <summary>
        /// Gets the bank code.
        /// </summary>
        /// <param name="bankCode">The bank code.</param>
        /// <returns></returns>
        public static ExtendedSwiftString1To35 GetBankCode(string bankCode)
        {
            return Converter.ToExtendedSwiftString1To35(bankCode);
        }


        /// <summary>
        /// Gets the bank code (clearing number) from a Swiss or Liechtenstein iban.
        /// </summary>
        /// <param name="iban">The iban.</param>
        /// <returns></returns>
        public static string GetBankCodeFromIban(string iban)
        {
            ExceptionThrower.ThrowIf(
                iban,
                i => !IbanChecker.IsIban(i),
                "Invalid iban");
            
            // Only CH and LI IBANs are accepted, and the prefix match is case-sensitive.
            ExceptionThrower.ThrowIf(
                iban,
                i => !(i.Substring(0,2) == "CH") && !(i.Substring(0, 2) == "LI"),
                "Foreign iban");

            // Characters 5 to 9 of the string as passed, after the country code and check digits.
            // For CH9300762011623852957 this gives "00762". Spaces inside the IBAN would shift
            // these offsets.
            return iban.Substring(4, 5);
        }

        /// <summary>
        /// Gets the creditor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="address">The address.</param>
        /// <param name="country">Expected country code</param>
        /// <returns></returns>
        public static Creditor GetCreditor(string name, IEnumerable<string> address, string country)
        {
            return new Creditor(GetName(name), GetAddress(address, country));

        }
        /// <summary>
        /// This overload builds the creditor's address from postcode and town; see the postcode
        /// overload of GetAddress for the CH and LI rule.
        /// </summary>
        public static Creditor GetCreditor(string name, string postcode, string townName, string country)
        {
            return new Creditor(GetName(name), GetAddress(postcode, townName, country));
        }

        /// <summary>
        /// Gets the creditor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static Creditor GetCreditor(string name)
        {
            return new Creditor(GetName(name));
        }

        /// <summary>
        /// Gets the debtor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="accountNumber">The account number.</param>
        /// <param name="bankClearingNumber">The bank clearing number.</param>
        /// <returns></returns>
        public static Debtor GetDebtor(string name, string accountNumber, string bankClearingNumber)
        {
            // The debtor account may be an IBAN or a bank account number. The institution is
            // identified by the clearing number only.
            return new Debtor(GetName(name), GetDomesticAccount(accountNumber), GetDomesticFinancialInstitutionBankCode(bankClearingNumber));
        }

        /// <summary>
        ///  Gets the debtor postal.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="postalAccount">The postal Account.</param>
        /// <returns></returns>
        public static Debtor GetPostalDebtor(string name, string postalAccount)
        {
            // The postal account is turned into a CH IBAN under the fixed bank code, so the debtor
            // account goes through the same IBAN path as other domestic accounts.
            var postFinanceIban = new Quanotra.Tools.IBAN4NetStandard.IbanBuilder()
                .AccountNumber(postalAccount)
                .BankCode("09000")
                .CountryCode(Quanotra.Tools.IBAN4NetStandard.CountryCode.GetCountryCode("CH"))
                .Build();

            return new Debtor(GetName(name), GetDomesticAccount(postFinanceIban.Value), GetPostFinancialInstitution());
        }

        /// <summary>
        /// Gets the post financial institution.
        /// </summary>
        /// <returns></returns>
        public static DomesticFinancialInstitution GetPostFinancialInstitution()
        {
            // This always uses the same fixed BIC; no input is involved.
            return new DomesticFinancialInstitution(new Bic("POFICHBEXXX"));
        }

        /// <summary>
        /// Gets the domestic financial institution bic.
        /// </summary>
        /// <param name="bic">The bic.</param>
        /// <returns></returns>
        public static DomesticFinancialInstitution GetDomesticFinancialInstitutionBic(string bic)
        {
            return new DomesticFinancialInstitution(GetBic(bic));
        }

        /// <summary>
        /// Gets the domestic financial institution bank code.
        /// </summary>
        /// <param name="bankCode">The bank code.</param>
        /// <returns></returns>
        public static DomesticFinancialInstitution GetDomesticFinancialInstitutionBankCode(string bankCode)
        {
            return new DomesticFinancialInstitution(GetBankCode(bankCode));
        }

        /// <summary>
        /// Gets the domestic financial institution bank code.
        /// </summary>
        /// <param name="bankCode">The bank code.</param>
        /// <returns></returns>
        public static DomesticIsBankFinancialInstitution GetDomesticIsBankFinancialInstitution(string bankCode)
        {
            return new DomesticIsBankFinancialInstitution(GetBankCode(bankCode));
        }

        /// <summary>
        /// Gets the domestic financial institution from its name and postal account.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="postalAccountNumber">The postal account number.</param>
        /// <returns></returns>
        public static DomesticIsBankFinancialInstitution GetDomesticIsBankFinancialInstitution(string name, string postalAccountNumber)
        {
            return new DomesticIsBankFinancialInstitution(GetName(name), GetPostalAccount(postalAccountNumber));
        }

        /// <summary>
        /// Gets the domestic foreign currency financial institution bic.
        /// </summary>
        /// <param name="bic">The bic.</param>
        /// <returns></returns>
        public static DomesticForeignCurrencyFinancialInstitution GetDomesticForeignCurrencyFinancialInstitution(string bic)
        {
            return new DomesticForeignCurrencyFinancialInstitution(GetBic(bic));
        }

        /// <summary>
        /// Gets the domestic foreign currency financial institution.
        /// </summary>
        /// <param name="bankCode">The bank code.</param>
        /// <param name="name">The name.</param>
        /// <param name="address">The address.
        /// Contains one element if only town information is known.
        /// Contains two elements if only street and town information is known.
        /// Contains three elements if street, town and country information is known.
        /// </param>
        /// <returns></returns>
        public static DomesticForeignCurrencyFinancialInstitution GetDomesticForeignCurrencyFinancialInstitution(string bankCode, string name, IEnumerable<string> address)
        {
            // The expected country is fixed to "CH" here, so a third address line "CH" or a "CH-"
            // town prefix is removed.
            return new DomesticForeignCurrencyFinancialInstitution(GetBankCode(bankCode), GetName(name), GetAddress(address, "CH"));
        }

        /// <summary>
        /// Gets the domestic foreign currency financial institution.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="address">The address.
        /// Contains one element if only town information is known.
        /// Contains two elements if only street and town information is known.
        /// Contains three elements if street, town and country information is known.
        /// </param>
        /// <returns></returns>
        public static DomesticForeignCurrencyFinancialInstitution GetDomesticForeignCurrencyFinancialInstitution(string name, IEnumerable<string> address)
        {
            // Uses the same fixed "CH" country as the overload with a bank code.
            return new DomesticForeignCurrencyFinancialInstitution(GetName(name), GetAddress(address, "CH"));
        }

        /// <summary>
        /// Gets the international financial institution bic.
        /// </summary>
        /// <param name="bic">The bic.</param>
        /// <returns></returns>
        public static InternationalFinancialInstitution GetInternationalFinancialInstitution(string bic)
        {
            return new InternationalFinancialInstitution(GetBic(bic));
        }

        /// <summary>
        /// Gets the international financial institution.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="address">The address.
        /// Contains one element if only town information is known.
        /// Contains two elements if only street and town information is known.
        /// Contains three elements if street, town and country information is known.
        /// </param>
        /// <param name="country">The (expected) country code.</param>
        /// <returns></returns>
        public static InternationalFinancialInstitution GetInternationalFinancialInstitution(string name,
            IEnumerable<string> address, string country)
        {
            // The country serves only to clean the address lines and as the address country.
            return new InternationalFinancialInstitution(GetName(name), GetAddress(address, country));
        }


        /// <summary>
        /// Gets the international financial institution bank code.
        /// </summary>
        /// <param name="bankCode">The bank code.</param>
        /// <param name="name">The name.</param>
        /// <param name="address">The address.
        /// Contains one element if only town information is known.
        /// Contains two elements if only street and town information is known.
        /// Contains three elements if street, town and country information is known.
        /// </param>
        /// <param name="country">The (expected) country code.</param>
        /// <returns></returns>
        public static InternationalFinancialInstitution GetInternationalFinancialInstitution(string bankCode,
            string name, IEnumerable<string> address, string country)
        {
            return new InternationalFinancialInstitution(GetName(name), GetAddress(address, country), GetBankCode(bankCode), null);
        }

        /// <summary>
        /// Gets the international financial institution.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="postCode">The post code.</param>
        /// <param name="townName">Name of the town.</param>
        /// <param name="country">The (expected) country code.</param>
        /// <returns></returns>
        public static InternationalFinancialInstitution GetInternationalFinancialInstitution(string name, string postCode, string townName, string country)
        {
            return new InternationalFinancialInstitution(GetName(name), GetAddress(postCode, townName, country));
        }

        /// <summary>
        /// Gets the remittance information.
        /// </summary>
        /// <param name="communicationLines">The communication lines.</param>
        /// <returns></returns>
        public static Communication GetCommunication(IList<string> communicationLines)
        {
            // A null or empty list gives no communication rather than an error. Lines are joined
            // with single spaces, so ["Invoice 12", "May"] gives "Invoice 12 May", and the result
            // is handed to the 1-to-140 converter as one string.
            if (communicationLines != null && communicationLines.Count > 0)
            {
                if (communicationLines.Any(l => l == null))
                {
                    throw new ArgumentException("Invalid communication");
                }

                return new Communication(Converter.ToExtendedSwiftString1To140(string.Join(" ", communicationLines.ToArray())));
            }

            return null;
        }

        /// <summary>
        /// Gets the structured remittance information.
        /// </summary>
        /// <param name="referenceNumber">The reference number.</param>
        /// <returns></returns>
        public static IsrReferenceNumber GetIsrReferenceNumber(string referenceNumber)
        {
            return new IsrReferenceNumber(Converter.ToSwiftString1To35(referenceNumber));
        }

        /// <summary>
        /// Gets the amount.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="currency">The currency.</param>
        /// <returns></returns>
        public static Amount GetAmount(decimal value, string currency)
        {
            var amountValue = new AmountValue(value);
            var currencyCode = new CurrencyCode(currency);

            return new Amount(amountValue, currencyCode);
        }

        /// <summary>
        /// Gets the swiss franc amount.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="currency">The currency.</param>
        /// <returns></returns>
        public static SwissFrancAmount GetSwissFrancAmount(decimal value, string currency)
        {
            // The currency code must match exactly, so "chf" or "CHF " is rejected.
            if (currency != "CHF")
            {
                throw new ArgumentException("Invalid currency");
            }

            return new SwissFrancAmount(new AmountValue(value));
        }

        /// <summary>
        /// Gets the euro amount.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="currency">The currency.</param>
        /// <returns></returns>
        public static EuroAmount GetEuroAmount(decimal value, string currency)
        {
            // Uses the same exact match as for francs, here with "EUR".
            if (currency != "EUR")
            {
                throw new ArgumentException("Invalid currency");
            }

            return new EuroAmount(new AmountValue(value));
        }

        /// <summary>
        /// Gets the swiss franc or euro amount.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="currency">The currency.</param>
        /// <returns></returns>
        public static SwissFrancOrEuroAmount GetSwissFrancOrEuroAmount(decimal value, string currency)
        {
            var amountValue = new AmountValue(value);

            // Only the exact codes CHF and EUR are mapped. Every other value, null included, is
            // rejected.
            switch (currency)
            {
                case "CHF":
                    return new SwissFrancAmount(amountValue);
                case "EUR":
                    return new EuroAmount(amountValue);
                default:
                    throw new ArgumentException("Invalid currency");
            }
        }

        /// <summary>
        /// Gets the foreign amount.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="currency">The currency.</param>
        /// <returns></returns>
        public static ForeignAmount GetForeignAmount(decimal value, string currency)
        {
            var amountValue = new AmountValue(value);
            var currencyCode = new CurrencyCode(currency);

            return new ForeignAmount(amountValue, currencyCode);
        }

        /// <summary>
        /// Gets the end to end identification.
        /// </summary>
        /// <param name="endToEndIdentification">The end to end identification.</param>
        /// <returns></returns>
        public static SwiftString1To35 GetEndToEndIdentification(string endToEndIdentification)
        {
            return Converter.ToSwiftString1To35(endToEndIdentification);
        }

        /// <summary>
        /// Gets the country code.
        /// </summary>
        /// <param name="countryCode">The country code.</param>
        /// <returns></returns>
        public static CountryCode GetCountryCode(string countryCode)
        {
            return new CountryCode(countryCode);
        }

        /// <summary>
        /// Gets the requested execution date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        public static Date GetRequestedExecutionDate(DateTime date)
        {
            return new Date(date);
        }
    }
}
