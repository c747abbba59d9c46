/*
 * Converts an 830 record and the shared header into a domestic euro payment, a domestic payment in
 * another currency, or an international payment. GetPayment routes on the part's
 * domestic-institution flag and then on the currency code. Each branch assembles debtor, creditor,
 * account, institution, charge bearer and amount through Builder. Countries are taken from the
 * address lines where possible, and otherwise from a BIC or from the institution data. The
 * transaction id comes from the header, while every other payment field, including the requested
 * date, comes from the 830 part.
 */
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public sealed class Dta830Payment : DtaPayment
    {
        public Dta830Payment(DtaHeaderPart dtaHeaderPart, Dta830Part dta830Part)
            : base(dtaHeaderPart.ThrowIfNull(nameof(dtaHeaderPart)))
        {
            dta830Part.ThrowIfNull(nameof(dta830Part));
            this.dta830Part = dta830Part;
        }


        public Dta830Part Dta830Part => this.dta830Part;


        /// <summary>
        /// If the amount cannot be read either, ExceptionDispatchInfo.Throw rethrows the original
        /// exception unchanged. Otherwise the original is wrapped with the amount in the message.
        /// </summary>
        public override Payment GetPayment()
        {
            try
            {
                if (IsDomesticPayment())
                {
                    return GetDomesticPayment();
                }
                return GetInternationalPayment();
            }
            catch(Exception exception)
            {
                decimal amount = 0.0M;
                try
                {
                    amount = GetAmount().Value.Value;
                }
                catch (Exception)
                {
                    ExceptionDispatchInfo.Throw(exception);
                }
                
                throw new Exception($"Error in payment  amount {amount}", exception);
            }
        }

        private bool IsDomesticPayment()
        {
            return this.Dta830Part.IsDomesticFinancialInstitution;
        }

        private Payment GetDomesticPayment()
        {
            if (IsEuroPayment())
            {
                return GetDomesticEuroPayment();
            }
            return GetDomesticForeignCurrencyPayment();
        }

        /// <summary>
        /// The comparison is exact, so only upper-case EUR takes the euro path; any other value,
        /// including "eur", goes to the foreign-currency builder.
        /// </summary>
        private bool IsEuroPayment()
        {
            return this.Dta830Part.PaymentAmountCurrency == "EUR";
        }

        private DomesticPayment GetDomesticEuroPayment()
        {
            var transactionId = this.DtaHeaderPart.BillId;
            var debtor = GetDebtor();
            var creditor = GetCreditor();
            var creditorAccount = GetCreditorDomesticAccount();
            var creditorFinancialInstitution = GetCreditorDomesticFinancialInstitution();
            var communication = GetCommunication();

            return new DomesticPayment(
                transactionId: transactionId,
                debtor: debtor,
                creditor: creditor,
                creditorAccount: creditorAccount,
                creditorFinancialInstitution: creditorFinancialInstitution,
                amount: GetEuroAmount(),
                endToEndIdentification: GetEndToEndIdentification(),
                requestedExecutionDate: GetRequestedExecutionDate(),
                communication: communication,
                purpose: GetPaymentPurpose()
                );
        }

        /// <summary>
        /// Unlike the euro path, this payment carries the base GetChargeBearer result. Its
        /// institution comes from GetCreditorDomesticForeignCurrencyFinancialInstitution, which
        /// checks the BIC before using it.
        /// </summary>
        private DomesticForeignCurrencyPayment GetDomesticForeignCurrencyPayment()
        {
            var transactionId = this.DtaHeaderPart.BillId;
            var debtor = GetDebtor();
            var creditor = GetCreditor();
            var creditorAccount = GetCreditorDomesticAccount();
            var creditorFinancialInstitution = GetCreditorDomesticForeignCurrencyFinancialInstitution();
            var communication = GetCommunication();

            return new DomesticForeignCurrencyPayment(
                transactionId: transactionId,
                debtor: debtor,
                creditor: creditor,
                creditorAccount: creditorAccount,
                creditorFinancialInstitution: creditorFinancialInstitution,
                chargeBearer: GetChargeBearer(),
                amount: GetForeignAmount(),
                endToEndIdentification: GetEndToEndIdentification(),
                requestedExecutionDate: GetRequestedExecutionDate(),
                communication: communication,
                purpose: GetPaymentPurpose()
                );
        }

        /// <summary>
        /// Uses the generic amount together with an international account and institution, and the
        /// result is typed only as Payment.
        /// </summary>
        private Payment GetInternationalPayment()
        {
            var transactionId = this.DtaHeaderPart.BillId;
            var debtor = GetDebtor();
            var creditor = GetCreditor();
            var creditorAccount = GetCreditorInternationalAccount();
            var creditorFinancialInstitution = GetCreditorInternationalFinancialInstitution();
            var communication = GetCommunication();

            return InternationalPayment.Create(
                transactionId: transactionId,
                debtor: debtor,
                creditor: creditor,
                creditorAccount: creditorAccount,
                creditorFinancialInstitution: creditorFinancialInstitution,
                chargeBearer: GetChargeBearer(),
                amount: GetAmount(),
                endToEndIdentification: GetEndToEndIdentification(),
                requestedExecutionDate: GetRequestedExecutionDate(),
                communication: communication,
                purpose: GetPaymentPurpose()
                );
        }

        private Debtor GetDebtor()
        {
            var debtorAddress = this.Dta830Part.OrderingPartyAddress.First();
            var debtorAccount = this.Dta830Part.AccountToBeDebited;

            var bankClearingNumber = this.DtaHeaderPart.OrderingPartyBankClearingNumber;

            return Builder.GetDebtor(debtorAddress, debtorAccount, bankClearingNumber);
        }

        /// <summary>
        /// The first beneficiary address line is the name, and the country is looked up from the
        /// last of the remaining lines. The address therefore needs at least two lines, because
        /// Last throws on an empty sequence.
        /// </summary>
        private Creditor GetCreditor()
        {
            var completeCreditorAddress = this.Dta830Part.BeneficiaryAddress.ToList();
            var addressName = completeCreditorAddress.First();
            var addressDetails = completeCreditorAddress.Skip(1);
            var countryCode = FindCreditorCountry(addressDetails.Last());

            Trace.WriteLine("TA830.GetCreditor => " + countryCode);

            return Builder.GetCreditor(addressName, addressDetails, countryCode);
        }

        /// <summary>
        /// A line that is itself a country code is returned unchanged. A line the probe reports as
        /// starting with a country prefix yields its first two characters. Anything else falls back
        /// to the beneficiary institution.
        /// </summary>
        private string FindCreditorCountry(string address)
        {
            if (AddressProbe.IsCountryCode(address)) return address;
            if (AddressProbe.IsZipPrefixCountry(address)) return address.Substring(0, 2);
            return FindCountry();
        }



        /// <summary>
        /// With type "A" the first institution line is read as a BIC, and its fifth and sixth
        /// characters are the country; for example ABCDDEFF gives DE. An unusable BIC gives "__".
        /// Otherwise a clearing number is required, and the country is a two-character last line of
        /// the institution data when it has four or three lines, and CH in every other case.
        /// </summary>
        private string FindCountry()
        {
            if (this.Dta830Part.BeneficiaryInstitutionType == "A")
            {
                string bicCode = this.GetValidatedBic();
                if (bicCode != null)
                {
                    return bicCode.Substring(4, 2).ToUpperInvariant();
                }
                else
                {
                    return "__";
                }
            }
            else // Clearing number
            {
                string clearingNumberType = FinancialInstitution.DeriveBankCodeType(this.Dta830Part.BeneficiaryInstitutionNumber)?.Item1?.Value;
                if (!this.Dta830Part.BeneficiaryInstitutionNumber.IsNullOrWhiteSpace())
                {
                    var beneficiaryInstitutionDataParts = this.Dta830Part.BeneficiaryInstitutionData.ToArray();
                    if (beneficiaryInstitutionDataParts.Length == 4 && beneficiaryInstitutionDataParts[3].Length == 2)
                    {
                        return beneficiaryInstitutionDataParts[3];
                    }
                    else if (beneficiaryInstitutionDataParts.Length == 3 && beneficiaryInstitutionDataParts[2].Length == 2)
                    {
                        return beneficiaryInstitutionDataParts[2];
                    }
                    else
                    {
                        return "CH";
                    }
                }
                else
                {
                    // Reached when the type is not "A" and the clearing number is blank.
                    throw new Exception("Swift or clearing number required");
                }
            }
        }

        /// <summary>
        /// The pattern is four letters, two letters, two letters or digits, then an optional
        /// three-character suffix. It is anchored at both ends, so a match is always 8 or 11
        /// characters long.
        /// </summary>
        private static Regex SwiftCodeRegex = new Regex("^([a-zA-Z]){4}([a-zA-Z]){2}([0-9a-zA-Z]){2}([0-9a-zA-Z]{3})?$");

        /// <summary>
        /// Returns the first institution line if it is a well-formed BIC, or null otherwise. First
        /// throws if there are no institution lines.
        /// </summary>
        private string GetValidatedBic()
        {
            string dtaBeneficiaryInstitution = this.Dta830Part.BeneficiaryInstitutionData.First();
            if (dtaBeneficiaryInstitution.Length == 8 || dtaBeneficiaryInstitution.Length == 11)
            {
                if (SwiftCodeRegex.IsMatch(dtaBeneficiaryInstitution))
                {
                    return dtaBeneficiaryInstitution;
                }
            }
            return null;
        }

        private DomesticAccount GetCreditorDomesticAccount()
        {
            return Builder.GetDomesticAccount(this.Dta830Part.BeneficiaryAccountNumber);
        }

        private InternationalAccount GetCreditorInternationalAccount()
        {
            return Builder.GetInternationalAccount(this.Dta830Part.BeneficiaryAccountNumber);
        }

        /// <summary>
        /// The first institution line is passed on as the BIC when the type is "A", and the
        /// clearing number is used next. With neither, the payment cannot be built.
        /// </summary>
        private DomesticFinancialInstitution GetCreditorDomesticFinancialInstitution()
        {
            bool isBicCode = this.Dta830Part.BeneficiaryInstitutionType == "A";
            bool hasClearingNumber = !this.Dta830Part.BeneficiaryInstitutionNumber.IsNullOrWhiteSpace();
            if (isBicCode)
            {
                return Builder.GetDomesticFinancialInstitutionBic(this.Dta830Part.BeneficiaryInstitutionData.First());
            }

            if (hasClearingNumber)
            {
                return Builder.GetDomesticFinancialInstitutionBankCode(this.Dta830Part.BeneficiaryInstitutionNumber);
            }

            throw new Exception("Swift or clearing number required");
        }

        /// <summary>
        /// A BIC is used only when the type is "A" and GetValidatedBic accepts it. Otherwise the
        /// institution is described by its name line and remaining lines, with the clearing number
        /// added when it is not blank. Example: type "A" with a 9-character code falls through to
        /// the name and address form.
        /// </summary>
        private DomesticForeignCurrencyFinancialInstitution GetCreditorDomesticForeignCurrencyFinancialInstitution()
        {
            bool isBicCode = this.Dta830Part.BeneficiaryInstitutionType == "A";
            string bicCode = this.GetValidatedBic();
            if (isBicCode && bicCode != null)
            {
                return Builder.GetDomesticForeignCurrencyFinancialInstitution(bicCode);
            }
            var completeCreditorAddress = this.Dta830Part.BeneficiaryInstitutionData.ToList();
            var addressName = completeCreditorAddress.First();
            var addressDetails = completeCreditorAddress.Skip(1);
            var clearingNumber = this.Dta830Part.BeneficiaryInstitutionNumber;
            if (!clearingNumber.IsNullOrWhiteSpace())
            {
                return Builder.GetDomesticForeignCurrencyFinancialInstitution(clearingNumber, addressName, addressDetails);
            }

            return Builder.GetDomesticForeignCurrencyFinancialInstitution(addressName, addressDetails);
        }

        /// <summary>
        /// With type "A" the first institution line goes to Builder as the BIC. Otherwise the
        /// institution is given by its name, its address lines and the FindCountry result, plus the
        /// clearing number when present.
        /// </summary>
        private InternationalFinancialInstitution GetCreditorInternationalFinancialInstitution()
        {
            if (this.Dta830Part.BeneficiaryInstitutionType == "A")
            {
                var bicCode = this.Dta830Part.BeneficiaryInstitutionData.First();
                return Builder.GetInternationalFinancialInstitution(bicCode);
            }
            else
            {
                var completeCreditorAddress = this.Dta830Part.BeneficiaryInstitutionData.ToList();
                var addressName = completeCreditorAddress.First();
                var addressDetails = completeCreditorAddress.Skip(1);
                var clearingNumber = this.Dta830Part.BeneficiaryInstitutionNumber;
                bool hasClearingNumber = !clearingNumber.IsNullOrWhiteSpace();
                var countryCode = this.FindCountry();

                Trace.WriteLine("TA830.GetCreditorIFI => " + countryCode);

                if (hasClearingNumber)
                {
                    return Builder.GetInternationalFinancialInstitution(clearingNumber, addressName, addressDetails, countryCode);
                }
                else
                {
                    return Builder.GetInternationalFinancialInstitution(addressName, addressDetails, countryCode);
                }
            }
        }

        private Communication GetCommunication()
        {
            var paymentReason = this.Dta830Part.PaymentReason.ToList();
            return Builder.GetCommunication(paymentReason);
        }

        /// <summary>
        /// Only the first payment-instruction line counts. Any value other than the two codes,
        /// including no lines at all (FirstOrDefault gives null), means the charges are shared.
        /// </summary>
        protected override RestrictedChargeBearer GetRestrictedChargeBearer()
        {
            switch (this.Dta830Part.PaymentInstructions.FirstOrDefault())
            {
                case "CHG/OUR":
                    return RestrictedChargeBearer.DebtorBearsAllTransactionCharges;
                case "CHG/BEN":
                    return RestrictedChargeBearer.CreditorBearsAllTransactionCharges;
                default:
                    return RestrictedChargeBearer.ChargesAreSharedBetweenDebtorAndCreditor;
            }
        }

        /// <summary>
        /// The three amount builders read the same value and currency but return the type each
        /// payment expects. GetAmount also serves the error path in GetPayment.
        /// </summary>
        private EuroAmount GetEuroAmount()
        {
            var amountValue = this.Dta830Part.PaymentAmountValue;
            var amountCurrency = this.Dta830Part.PaymentAmountCurrency;

            return Builder.GetEuroAmount(amountValue, amountCurrency);
        }

        private ForeignAmount GetForeignAmount()
        {
            var amountValue = this.Dta830Part.PaymentAmountValue;
            var amountCurrency = this.Dta830Part.PaymentAmountCurrency;

            return Builder.GetForeignAmount(amountValue, amountCurrency);
        }

        private Amount GetAmount()
        {
            var amountValue = this.Dta830Part.PaymentAmountValue;
            var amountCurrency = this.Dta830Part.PaymentAmountCurrency;

            return Builder.GetAmount(amountValue, amountCurrency);
        }

        /// <summary>
        /// Uses the 830 part's amount date, not the header date that 827 payments use.
        /// </summary>
        private Generator.Tools.Date GetRequestedExecutionDate()
        {
            return Builder.GetRequestedExecutionDate(this.Dta830Part.PaymentAmountDate);
        }

        private readonly Dta830Part dta830Part;
    }
}
