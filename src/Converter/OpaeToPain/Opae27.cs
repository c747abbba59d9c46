/*
 * Reads one fixed-width 700-character domestic payment record and turns it into a DomesticPayment.
 * Opae27Part exposes each field as a property sliced from set offsets. Opae27Payment pairs that
 * part with the batch header. GetPayment calls the private getters, which read the part and the
 * header and hand the values to Builder. The debtor comes from the header's account number and the
 * part's ordering party name, while the creditor, its account, its bank and the communication come
 * only from the part. A failure while building is rethrown, wrapped with the payment amount when
 * that amount can still be read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Converter.OpaeToPain
{
    public sealed class Opae27Part : OpaePart
    {
        public Opae27Part(string data) : base(data) { }

        public string Currency => GetTextAt(50, 3);

        /// <summary>
        /// Thirteen characters starting at 53, right after the 3-character currency at 50, parsed
        /// by ParseOpaeDecimal.
        /// </summary>
        public decimal Amount => Tools.Converter.ParseOpaeDecimal(this.GetTextAt(53, 13));

        public string BeneficiaryFinancialInstitutionNumber
        {
            get
            {
                // The field is 15 characters. Two leading spaces mark a short code in the next 6
                // characters; anything else is kept as a whole with only trailing spaces removed.
                var fiPostNumber = this.GetTextAt(72, 15);

                if (fiPostNumber.StartsWith("  ", StringComparison.InvariantCulture))
                {
                    // Example: "  081234       " yields "081234", which
                    // GetCreditorFinancialInstitution then tests against its post code pattern.
                    return fiPostNumber.Substring(2, 6).Trim();
                }
                else
                {
                    return fiPostNumber.TrimEnd(); // BIC might be stored with shifted positions
                }
            }
        }
        public string BeneficiaryAccountNumber => GetTextAt(87, 35).Trim();

        public string BeneficiaryName => GetTextAt(262, 35).Trim();

        public string BeneficiaryPostCode => GetTextAt(367, 10).TrimEnd(); // TrimEnd because special characters in city name can shift this field

        public string BeneficiaryTownName => GetTextAt(377, 25).Trim();

        /// <summary>
        /// Four 35-character slots from 402 to 541. Blank slots are dropped, so fewer than four
        /// lines may come back.
        /// </summary>
        public IEnumerable<string> CommunicationLines => this.GetLinesAt(402, 4, 35);

        public string OrderingPartyName => GetTextAt(546, 35).Trim();

    }

    public sealed class Opae27Payment : OpaePayment
    {
        private readonly Opae27Part opae27Part;


        /// <summary>
        /// The part must not be null; the header and the flag are passed unchanged to the base
        /// class.
        /// </summary>
        public Opae27Payment(OpaeHeaderPart header, Opae27Part opae27Part, bool isCresusSalary) : base(header, isCresusSalary)
        {
            ExceptionThrower.ThrowIfNull(opae27Part, nameof(opae27Part));
            this.opae27Part = opae27Part;
        }

        private Opae27Part Opae27Part => this.opae27Part;

        public override Payment GetPayment()
        {
            try
            {
                var paymentId = Header.BillId;
                var debtor = GetDebtor();
                var creditor = GetCreditor();
                var creditorAccount = GetCreditorAccount();
                var creditorFinancialInstitution = GetCreditorFinancialInstitution();
                var communication = GetCommunication();
                return new DomesticPayment(paymentId, debtor, creditor, creditorAccount, creditorFinancialInstitution, GetAmount(),
                    GetEndToEndIdentification(), GetRequestedExecutionDate(), communication, GetPaymentPurpose());
            }
            catch (Exception e)
            {
                // If the amount itself cannot be read, the original exception is rethrown with its
                // stack trace kept. Otherwise it is wrapped in a new exception whose message names
                // the amount.
                decimal amount = 0.0M;
                try
                {
                    amount = GetAmount().Value.Value;
                }
                catch (Exception)
                {
                    ExceptionDispatchInfo.Throw(e);
                }
                throw new Exception($"Error in payment  amount {amount}", e);
            }
        }


        private Debtor GetDebtor()
        {
            var name = this.Opae27Part.OrderingPartyName;
            var accountNumber = Header.OrderingPartyAccountNumber;
            return Builder.GetPostalDebtor(name, accountNumber);
        }

        private Creditor GetCreditor()
        {
            var name = this.Opae27Part.BeneficiaryName;
            var postCode = this.Opae27Part.BeneficiaryPostCode;
            var city = this.Opae27Part.BeneficiaryTownName;
            // The creditor country is fixed to CH here, while the international record reads it
            // from the data.
            var country = "CH";
            return Builder.GetCreditor(name, postCode, city, country);
        }

        private DomesticAccount GetCreditorAccount()
        {
            var creditorAccountNumber = this.Opae27Part.BeneficiaryAccountNumber;
            return Builder.GetDomesticAccount(creditorAccountNumber);
        }

        private DomesticFinancialInstitution GetCreditorFinancialInstitution()
        {
            var creditorFinancialInstitutionId = this.Opae27Part.BeneficiaryFinancialInstitutionNumber;
            var bankAccount = this.Opae27Part.BeneficiaryAccountNumber;

            // Eight or more characters count as a BIC. A code from the two-space branch of the
            // property has at most 6 characters and so never counts.
            var isBic = creditorFinancialInstitutionId.Length >= 8;
            // The checks run in order: the post code form wins even over a long value, then a BIC,
            // then any non-blank value as a bank code, then a bank code taken from an IBAN
            // account, and otherwise FormatException.
            var bankInPostCodeRegex = new Regex(@"^0[78]([0-9]+)[0-9][0-9]$");
            var bankInPostCodeMatch = bankInPostCodeRegex.Match(creditorFinancialInstitutionId);

            if (bankInPostCodeMatch.Success)
            {
                // Example: "081234" matches as "0", "8", group "12", then "34", so bank code "12"
                // is used. The group is greedy but must leave the last two digits.
                return Builder.GetDomesticFinancialInstitutionBankCode(bankInPostCodeMatch.Groups[1].Value);
            }
            else if (isBic)
            {
                return Builder.GetDomesticFinancialInstitutionBic(creditorFinancialInstitutionId);
            }
            else if (!creditorFinancialInstitutionId.IsNullOrWhiteSpace())
            {
                return Builder.GetDomesticFinancialInstitutionBankCode(creditorFinancialInstitutionId);
            }
            else if (Generator.Tools.IbanChecker.IsIban(bankAccount))
            {
                // This branch is reached only when the institution field is blank; the bank code
                // is then derived from the IBAN in the account field.
                return Builder.GetDomesticFinancialInstitutionBankCode(Builder.GetBankCodeFromIban(bankAccount));
            }
            else
            {
                throw new FormatException("Invalid financial institution number");
            }
        }

        private Communication GetCommunication()
        {
            // ToList materialises the lazily produced lines before they are handed to Builder.
            return Builder.GetCommunication(this.Opae27Part.CommunicationLines.ToList());
        }

        private SwissFrancOrEuroAmount GetAmount()
        {
            var amount = this.Opae27Part.Amount;
            var currency = this.Opae27Part.Currency;
            return Builder.GetSwissFrancOrEuroAmount(amount, currency);
        }

        //not used
        protected override RestrictedChargeBearer GetRestrictedChargeBearer()
        {
            throw new NotImplementedException();
        }
    }
}
