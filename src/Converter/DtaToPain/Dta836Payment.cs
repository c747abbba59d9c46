/*
 * Turns one payment group (the shared header plus its 836 part) into a payment object for the
 * credit transfer generator. GetPayment first chooses domestic or foreign from the beneficiary
 * IBAN prefix. For domestic payments it then chooses between CHF/EUR and other currencies. Each
 * branch collects debtor, creditor, account, institution, amount, communication and dates through
 * the private getters, which read fields of the same part and header and pass the raw values to
 * Builder. Institution details and the creditor country depend on the beneficiary institution
 * type, where "A" and "D" are the only handled codes. A failure is rethrown with the amount and
 * IBAN added when they can still be read.
 */
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public sealed class Dta836Payment : DtaPayment
    {
        /// <summary>
        /// The header is null-checked inside the base-call argument because the base constructor
        /// reads IsSalaryOrPensionPayment from it before any constructor body runs.
        /// </summary>
        public Dta836Payment(DtaHeaderPart dtaHeaderPart, Dta836Part dta836Part) : base(dtaHeaderPart.ThrowIfNull(nameof(dtaHeaderPart)))
        {
            dta836Part.ThrowIfNull(nameof(dta836Part));
            this.dta836Part = dta836Part;
        }

        public Dta836Part Dta836Part
        {
            get
            {
                return dta836Part;
            }
        }

        public override Payment GetPayment()
        {
            try
            {
                if (IsDomesticPayment())
                {
                    return GetDomesticPayment();
                }
                else
                {
                    return GetForeignPayment();
                }
            }
            catch (System.Exception e)
            {
                // The handler tries to describe the failed payment. If even the amount can't be
                // built, the original exception is rethrown unchanged. If only the IBAN fails, the
                // message carries the amount alone. Otherwise it carries both, e.g. "Error in
                // payment for <iban> with amount 150.00". In both message cases the original is
                // the inner exception.
                decimal amount = 0.0M;
                string iban = "";
                try
                {
                    amount = GetAmount().Value.Value;
                }
                catch (System.Exception)
                {
                    // ExceptionDispatchInfo.Throw rethrows e itself, not the secondary exception,
                    // and keeps e's original stack trace.
                    ExceptionDispatchInfo.Throw(e);
                }
                try
                {
                    iban = GetCreditorAccount().Iban.Value;
                }
                catch (System.Exception)
                {
                    throw new System.Exception($"Error in payment  amount {amount}", e);
                }
                throw new System.Exception($"Error in payment for {iban} with amount {amount}", e);
            }
        }

        /// <summary>
        /// Determines from the beneficiary IBAN whether the payment is domestic.
        /// </summary>
        /// <returns>true if the payment is to a payee inside Switzerland or Liechtenstein</returns>
        private bool IsDomesticPayment()
        {
            string iban = this.Dta836Part.BeneficiaryIban;
            // The prefix test is ordinal and case-sensitive, so a lowercase "ch" IBAN takes the
            // foreign route. A null IBAN throws here, and GetPayment's handler wraps that
            // exception.
            return iban.StartsWith("CH", System.StringComparison.Ordinal) || iban.StartsWith("LI", System.StringComparison.Ordinal);
        }

        #region Domestic Payment
        private Payment GetDomesticPayment()
        {
            // The currency must equal "CHF" or "EUR" exactly. Any other code, including lowercase
            // forms, takes the domestic foreign-currency path, which also carries a charge bearer.
            if (IsSwissFrancOrEuroPayment())
            {
                return GetDomesticPaymentChfOrEuro();
            }
            else
            {
                return GetDomesticForeignCurrencyPayment();
            }
        }

        private bool IsSwissFrancOrEuroPayment()
        {
            string currency = Dta836Part.PaymentAmountCurrency;
            return (currency == "CHF" || currency == "EUR");
        }

        private DomesticPayment GetDomesticPaymentChfOrEuro()
        {
            string billId = this.DtaHeaderPart.BillId;
            // Every part is built before the constructor call, so the first getter that throws
            // aborts the payment. Unlike the other two paths, no charge bearer is passed here.
            Debtor debtor = GetDebtor();
            Creditor creditor = GetCreditor();
            DomesticAccount creditorAccount = GetCreditorAccount();
            DomesticFinancialInstitution creditorDomesticFinancialInstitution = GetCreditorDomesticFinancialInstitution();
            Communication communication = GetCommunication();

            return new DomesticPayment(billId, debtor, creditor, creditorAccount, creditorDomesticFinancialInstitution, GetSwissFrancOrEuroAmount(), GetEndToEndIdentification(), GetRequestedExecutionDate(), communication, GetPaymentPurpose());
        }

        private DomesticForeignCurrencyPayment GetDomesticForeignCurrencyPayment()
        {
            string billId = this.DtaHeaderPart.BillId;
            Debtor debtor = GetDebtor();
            Creditor creditor = GetCreditor();
            DomesticAccount creditorAccount = GetCreditorAccount();
            // For type "D" this institution keeps the name and address lines, which the CHF/EUR
            // path drops.
            DomesticForeignCurrencyFinancialInstitution creditorDomesticForeignCurrencyFinancialInstitution = GetCreditorDomesticForeignCurrencyFinancialInstitution();
            Communication communication = GetCommunication();

            return new DomesticForeignCurrencyPayment(billId, debtor, creditor, creditorAccount, creditorDomesticForeignCurrencyFinancialInstitution, GetChargeBearer(), GetForeignAmount(), GetEndToEndIdentification(), GetRequestedExecutionDate(), communication, GetPaymentPurpose());
        }
        #endregion

        #region Foreign Payment
        private Payment GetForeignPayment()
        {
            string billId = this.DtaHeaderPart.BillId;
            Debtor debtor = GetDebtor();
            Creditor creditor = GetCreditor();
            // The IBAN account getter used for domestic payments also supplies this account. Both
            // the institution and the creditor country may fall back on FindCountry.
            InternationalAccount creditorAccount = GetCreditorAccount();
            InternationalFinancialInstitution creditorInternationalFinancialInstitution = GetCreditorInternationalFinancialInstitution();
            Communication communication = GetCommunication();

            return InternationalPayment.Create(billId, debtor, creditor, creditorAccount, creditorInternationalFinancialInstitution, GetChargeBearer(), GetAmount(), GetEndToEndIdentification(), GetRequestedExecutionDate(), communication, GetPaymentPurpose());
        }
        #endregion

        #region Creditor and Debtor
        private Debtor GetDebtor()
        {
            // Only the first ordering-party address line reaches the debtor, and First throws
            // InvalidOperationException when there is none. The clearing number comes from the
            // header, not from the 836 part.
            string address = Dta836Part.OrderingPartyAddress.First();
            string iban = Dta836Part.AccountToBeDebited;
            string bankClearingNumber = DtaHeaderPart.OrderingPartyBankClearingNumber;

            return Builder.GetDebtor(address, iban, bankClearingNumber);
        }

        private Creditor GetCreditor()
        {
            // The first beneficiary line is the name and the remaining lines are the address. With
            // a single line the address is empty, and LastOrDefault passes null to
            // FindCreditorCountry.
            var creditorNameAddress = Dta836Part.Beneficiary.ToList();
            string name = creditorNameAddress.First();
            var address = creditorNameAddress.Skip(1);
            string countryCode = FindCreditorCountry(address.LastOrDefault());

            Trace.WriteLine($"TA836.GetCreditor => {countryCode}");

            return Builder.GetCreditor(name, address, countryCode);
        }

        /// <summary>
        /// The country is chosen in three steps. First, the last address line itself is used when
        /// AddressProbe accepts it as a country code. Second, its first two characters are used
        /// when AddressProbe reports a country prefix. Otherwise FindCountry derives it from the
        /// institution or the IBAN, and FindCountry throws when nothing fits.
        /// </summary>
        private string FindCreditorCountry(string address)
        {
            if (AddressProbe.IsCountryCode(address))
            {
                return address;
            }

            if (AddressProbe.IsZipPrefixCountry(address))
            {
                return address.Substring(0, 2);
            }

            return FindCountry();
        }

        private IbanAccount GetCreditorAccount()
        {
            string iban = Dta836Part.BeneficiaryIban;

            return Builder.GetIbanAccount(iban);
        }

        private DomesticFinancialInstitution GetCreditorDomesticFinancialInstitution()
        {
            // Type "A" treats the first institution line as the BIC. Type "D" ignores the
            // institution lines and derives a bank code from the IBAN. Any other type throws
            // NotImplementedException, which GetPayment wraps.
            switch (Dta836Part.BeneficiaryInstitutionType)
            {
                case "A":
                    return Builder.GetDomesticFinancialInstitutionBic(Dta836Part.BeneficiaryInstitution.First());
                case "D":
                    string bankCode = Builder.GetBankCodeFromIban(Dta836Part.BeneficiaryIban);
                    return Builder.GetDomesticFinancialInstitutionBankCode(bankCode);
                default:
                    throw new System.NotImplementedException();
            }
        }

        private DomesticForeignCurrencyFinancialInstitution GetCreditorDomesticForeignCurrencyFinancialInstitution()
        {
            switch (Dta836Part.BeneficiaryInstitutionType)
            {
                case "A":
                    return Builder.GetDomesticForeignCurrencyFinancialInstitution(Dta836Part.BeneficiaryInstitution.First());
                case "D":
                    {
                        string bankCode = Builder.GetBankCodeFromIban(Dta836Part.BeneficiaryIban);
                        // For type "D" the first institution line becomes the name and the
                        // remaining lines become the address.
                        var creditorFinancialInstitution = Dta836Part.BeneficiaryInstitution.ToList();
                        string name = creditorFinancialInstitution.First();
                        var address = creditorFinancialInstitution.Skip(1);
                        return Builder.GetDomesticForeignCurrencyFinancialInstitution(bankCode, name, address);
                    }
                default:
                    throw new System.NotImplementedException();
            }
        }

        private InternationalFinancialInstitution GetCreditorInternationalFinancialInstitution()
        {
            switch (Dta836Part.BeneficiaryInstitutionType)
            {
                case "A":
                    // Single requires exactly one institution line for type "A", and zero or
                    // several lines throw InvalidOperationException. The domestic getters instead
                    // take the first line.
                    return Builder.GetInternationalFinancialInstitution(Dta836Part.BeneficiaryInstitution.Single());
                case "D":
                    {
                        var creditorInternationalFinanceInstitution = Dta836Part.BeneficiaryInstitution.ToList();
                        string name = creditorInternationalFinanceInstitution.First();
                        var address = creditorInternationalFinanceInstitution.Skip(1);
                        // The institution country comes from FindCountry, so for type "D" it is
                        // the IBAN prefix whenever the IBAN is longer than two characters.
                        string countryCode = FindCountry();

                        Trace.WriteLine($"TA836.GetCreditorIFI => {countryCode}");

                        return Builder.GetInternationalFinancialInstitution(name, address, countryCode);
                    }

                default:
                    throw new System.NotImplementedException();
            }
        }

        private string FindCountry()
        {
            // For type "A", an 8- or 11-character BIC yields characters 4 and 5 in upper case,
            // e.g. "abcdchzz" gives "CH". A BIC of any other length falls past the type "D" block
            // and ends in the exception below.
            if (Dta836Part.BeneficiaryInstitutionType == "A")
            {
                string bic = Dta836Part.BeneficiaryInstitution.Single();
                if (bic.Length == 8 || bic.Length == 11)
                {
                    return bic.Substring(4, 2).ToUpperInvariant();
                }
            }

            // Type "D" tries the IBAN's first two characters first. If the IBAN has two characters
            // or fewer, it next uses the last institution line when that line has exactly two
            // characters. Failing that, it takes the line's first two characters when a hyphen or
            // space follows them, e.g. "DE-10115 Berlin" gives "DE".
            if (Dta836Part.BeneficiaryInstitutionType == "D")
            {
                string iban = Dta836Part.BeneficiaryIban;
                if (iban.Length > 2)
                {
                    return iban.Substring(0, 2);
                }

                string ifi = Dta836Part.BeneficiaryInstitution.ToList().Last();
                if (ifi.Length == 2)
                {
                    return ifi;
                }

                if (ifi.Length > 2)
                {
                    if (ifi[2] == '-' || ifi[2] == ' ')
                    {
                        return ifi.Substring(0, 2);
                    }
                }
            }

            // Reached for unknown institution types and whenever none of the rules above yields a
            // country.
            throw new System.Exception("Swift number or country code required");
        }
        #endregion

        private Communication GetCommunication()
        {
            // All purpose lines go to Builder together as one list.
            return Builder.GetCommunication(Dta836Part.Purpose.ToList());
        }

        protected override RestrictedChargeBearer GetRestrictedChargeBearer()
        {
            // Maps the one-character charges code to who pays. Any other code throws
            // NotImplementedException.
            switch (Dta836Part.Charges)
            {
                case "0":
                    return RestrictedChargeBearer.DebtorBearsAllTransactionCharges;
                case "1":
                    return RestrictedChargeBearer.CreditorBearsAllTransactionCharges;
                case "2":
                    return RestrictedChargeBearer.ChargesAreSharedBetweenDebtorAndCreditor;
                default:
                    throw new System.NotImplementedException();
            }
        }

        #region Amount
        /// <summary>
        /// The three amount getters read the same value and currency and differ only in the Builder
        /// type they return. The currency test in GetDomesticPayment decides which domestic getter
        /// runs, and GetAmount serves both the foreign path and the error handler.
        /// </summary>
        private SwissFrancOrEuroAmount GetSwissFrancOrEuroAmount()
        {
            decimal value = Dta836Part.PaymentAmountValue;
            string currency = Dta836Part.PaymentAmountCurrency;

            return Builder.GetSwissFrancOrEuroAmount(value, currency);
        }

        private ForeignAmount GetForeignAmount()
        {
            decimal value = Dta836Part.PaymentAmountValue;
            string currency = Dta836Part.PaymentAmountCurrency;

            return Builder.GetForeignAmount(value, currency);
        }

        private Amount GetAmount()
        {
            decimal value = Dta836Part.PaymentAmountValue;
            string currency = Dta836Part.PaymentAmountCurrency;

            return Builder.GetAmount(value, currency);
        }
        #endregion

        private Date GetRequestedExecutionDate()
        {
            // The execution date comes from the 836 part's amount date, not from the header's
            // RequestedProcessingDate.
            return Builder.GetRequestedExecutionDate(Dta836Part.PaymentAmountDate);
        }

        private readonly Dta836Part dta836Part;
    }
}
