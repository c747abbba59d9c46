/*
 * Reads one fixed-width 700-character international payment record and builds an
 * InternationalPayment. Opae37Part slices the beneficiary, bank, communication, charges and
 * ordering party fields from set offsets. Opae37Payment joins them with the batch header and
 * passes them to Builder. The country code at 70 serves the creditor and also the bank address
 * when no SWIFT code is given. The charges field is mapped to a charge bearer by the override of
 * GetRestrictedChargeBearer. Build failures are rethrown unchanged when the amount cannot be read,
 * or else wrapped with the amount.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.ExceptionServices;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;

namespace Quanotra.Pain.Converter.OpaeToPain
{
    [SuppressMessage("ReSharper", "StyleCop.SA1300")]
    public sealed class Opae37Part : OpaePart
    {
        public Opae37Part(string data) : base(data) { }

        public string Currency => GetTextAt(50, 3);

        public decimal Amount => Tools.Converter.ParseOpaeDecimal(this.GetTextAt(53, 13));

        /// <summary>
        /// Two-character country code, placed right before the 15-character SWIFT field at 72.
        /// </summary>
        public string BeneficiaryCountry => GetTextAt(70, 2);

        public string BeneficiaryFinancialInstitutionSwift => GetTextAt(72, 15).Trim();

        public string BeneficiaryAccountNumber => GetTextAt(87, 35).Trim();

        /// <summary>
        /// The bank name and address occupy positions 122 to 261, ahead of the beneficiary name at
        /// 262.
        /// </summary>
        public string BeneficiaryFinancialInstitutionName => GetTextAt(122, 35).Trim();

        public string BeneficiaryFinancialInstitutionPostCode => GetTextAt(227, 10).TrimEnd(); // TrimEnd because special characters in city name can shift this field

        public string BeneficiaryFinancialInstitutionTownName => GetTextAt(237, 25).Trim();

        public string BeneficiaryName => GetTextAt(262, 35).Trim();

        public string BeneficiaryPostCode => GetTextAt(367, 10).TrimEnd(); // TrimEnd because special characters in city name can shift this field

        public string BeneficiaryTownName => GetTextAt(377, 25).Trim();

        /// <summary>
        /// Four 35-character lines from 402 to 541, with blank ones dropped; the charges field
        /// follows at 542.
        /// </summary>
        public IEnumerable<string> CommunicationLines => this.GetLinesAt(402, 4, 35);

        /// <summary>
        /// Three characters at 542, trimmed, so a blank field gives an empty string.
        /// </summary>
        public string Charges => GetTextAt(542, 3).Trim();

        public string OrderingPartyName => GetTextAt(546, 35).Trim();

    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed class Opae37Payment : OpaePayment
    {
        private readonly Opae37Part opae37Part;


        public Opae37Payment(OpaeHeaderPart header, Opae37Part opae37Part, bool isCresusSalary) : base(header, isCresusSalary)
        {
            ExceptionThrower.ThrowIfNull(opae37Part, nameof(opae37Part));
            this.opae37Part = opae37Part;
        }

        private Opae37Part Opae37Part => this.opae37Part;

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
            // Unlike the domestic record, this goes through the static Create method and also
            // passes a charge bearer.
            return InternationalPayment.Create(paymentId, debtor, creditor, creditorAccount, creditorFinancialInstitution,
                GetChargeBearer(), GetAmount(), GetEndToEndIdentification(), GetRequestedExecutionDate(), communication, GetPaymentPurpose());
        }
        catch (Exception e)
        {
            decimal amount = 0.0M;
            try
            {
                // When the amount cannot be read either, the original exception is rethrown with
                // its stack trace intact; otherwise the amount is added to the message of a
                // wrapping exception.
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
            var name = this.Opae37Part.OrderingPartyName;
            var accountNumber = Header.OrderingPartyAccountNumber;
            return Builder.GetPostalDebtor(name, accountNumber);
        }

        private Creditor GetCreditor()
        {
            var name = this.Opae37Part.BeneficiaryName;
            var postCode = this.Opae37Part.BeneficiaryPostCode;
            var city = this.Opae37Part.BeneficiaryTownName;
            // The creditor country is read from the record rather than fixed.
            var country = this.Opae37Part.BeneficiaryCountry;
            return Builder.GetCreditor(name, postCode, city, country);
        }

        private InternationalAccount GetCreditorAccount()
        {
            var creditorAccountNumber = this.Opae37Part.BeneficiaryAccountNumber;
            return Builder.GetInternationalAccount(creditorAccountNumber);
        }

        private InternationalFinancialInstitution GetCreditorFinancialInstitution()
        {
            var creditorFinancialInstitutionId = this.Opae37Part.BeneficiaryFinancialInstitutionSwift;
            // A non-blank SWIFT code is enough on its own; the bank name and address are read only
            // when it is blank.
            if (!creditorFinancialInstitutionId.IsNullOrWhiteSpace())
            {
                return Builder.GetInternationalFinancialInstitution(creditorFinancialInstitutionId);
            }

            var name = this.Opae37Part.BeneficiaryFinancialInstitutionName;
            var postcode = this.Opae37Part.BeneficiaryFinancialInstitutionPostCode;
            var town = this.Opae37Part.BeneficiaryFinancialInstitutionTownName;
            var country = this.Opae37Part.BeneficiaryCountry;
            // The part exposes no separate bank country, so the bank address reuses the
            // beneficiary's country.
            return Builder.GetInternationalFinancialInstitution(name, postcode, town, country);
        }

        private Communication GetCommunication()
        {
            return Builder.GetCommunication(this.Opae37Part.CommunicationLines.ToList());
        }

        protected override RestrictedChargeBearer GetRestrictedChargeBearer()
        {
            // Matching is exact and case-sensitive after trimming. "OUR" puts all charges on the
            // debtor and "BEN" on the creditor; anything else, blank included, gives shared
            // charges.
            switch (this.Opae37Part.Charges)
            {
                case "OUR":
                    return RestrictedChargeBearer.DebtorBearsAllTransactionCharges;
                case "BEN":
                    return RestrictedChargeBearer.CreditorBearsAllTransactionCharges;
                default:
                    return RestrictedChargeBearer.ChargesAreSharedBetweenDebtorAndCreditor;
            }
        }

        private Amount GetAmount()
        {
            var amount = this.Opae37Part.Amount;
            var currency = this.Opae37Part.Currency;
            // Returns the general Amount type rather than SwissFrancOrEuroAmount, with the
            // currency taken from offset 50.
            return Builder.GetAmount(amount, currency);
        }
    }
}
