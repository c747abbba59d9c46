/*
 * Turns one parsed 827 record and its shared header into a credit-transfer payment. GetPayment
 * picks one of three payment kinds from which clearing and account fields are filled in. Each
 * builder method then gathers debtor, creditor, account, institution, amount and communication
 * through Builder, reading the two parts held by the instance. The header supplies the transaction
 * id, the clearing numbers and the requested date, and the 827 part supplies the addresses,
 * accounts, amount and reason lines. A failure while building is reported together with the
 * payment amount, as long as that amount can still be read.
 */
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public sealed class Dta827Payment : DtaPayment
    {
        /// <summary>
        /// Both parts are required: the header is checked before the base constructor receives it,
        /// and a null 827 part throws before the field is set.
        /// </summary>
        public Dta827Payment(DtaHeaderPart dtaHeaderPart, Dta827Part dta827Part)
            : base(dtaHeaderPart.ThrowIfNull(nameof(dtaHeaderPart)))
        {
            dta827Part.ThrowIfNull(nameof(dta827Part));
            this.dta827Part = dta827Part;
        }

        public Dta827Part Dta827Part => dta827Part;

        /// <summary>
        /// Builds the payment that GetPaymentType selects. Postal orders and unknown types throw
        /// NotSupportedException, which the catch below treats like any other failure.
        /// </summary>
        public override Payment GetPayment()
        {
            try
            {
                switch (GetPaymentType())
                {
                    case PaymentType.BankPayment:
                        return GetBankPayment();
                    case PaymentType.BankPaymentWithPostalAccount:
                        return GetBankPaymentWithPostalAccount();
                    case PaymentType.PostalPayment:
                        return GetPostalPayment();
                    case PaymentType.PostalOrder:
                        throw new NotSupportedException("Postal orders are not supported");
                    default:
                        throw new NotSupportedException("Unsupported payment type");
                }
            }
            catch(Exception exception)
            {
                // The amount is read again only to enrich the error message. If that read fails
                // too, ExceptionDispatchInfo.Throw rethrows the original exception with its stack
                // intact and does not return, so the wrap below runs only when the amount was
                // readable.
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

        /// <summary>
        /// The order of the checks settles overlaps: a header clearing number wins over everything,
        /// so a record that also has an end-beneficiary account is still a bank payment. Example:
        /// no clearing number, no end-beneficiary account and an empty beneficiary account give
        /// PostalOrder, while the same record with a beneficiary account gives PostalPayment.
        /// </summary>
        private PaymentType GetPaymentType()
        {
            bool bankPayment = this.DtaHeaderPart.BeneficiaryBankClearingNumber != null;
            bool endBeneficiaryAccountNumber = this.Dta827Part.EndBeneficiaryAccountNumber != null;
            bool beneficiaryAccountNumberEmpty = string.IsNullOrEmpty(this.Dta827Part.BeneficiaryAccountNumber);
            if (bankPayment) return PaymentType.BankPayment;
            if (endBeneficiaryAccountNumber) return PaymentType.BankPaymentWithPostalAccount;
            if (beneficiaryAccountNumberEmpty) return PaymentType.PostalOrder;
            return PaymentType.PostalPayment;
        }

        private BankIsPayment GetBankPayment()
        {
            var transactionId = this.DtaHeaderPart.BillId;
            var debtor = GetDebtor();
            var creditor = GetCreditor();
            var creditorAccount = GetCreditorAccountForBankPayment();
            var creditorFinancialInstitution = GetCreditorFinancialInstitutionForBankPayment();
            var communication = GetCommunication();

            return new BankIsPayment(
                transactionId: transactionId,
                debtor: debtor,
                creditor: creditor,
                creditorAccount: creditorAccount,
                creditorFinancialInstitution: creditorFinancialInstitution,
                amount: GetAmount(),
                endToEndIdentification: GetEndToEndIdentification(),
                requestedExecutionDate: GetRequestedExecutionDate(),
                communication: communication,
                purpose: GetPaymentPurpose()
                );
        }

        /// <summary>
        /// Here the end beneficiary is the creditor, and the direct beneficiary's name line and
        /// account number become the creditor's bank. In GetBankPayment, by contrast, the
        /// beneficiary is the creditor and the header clearing number names the bank.
        /// </summary>
        private BankIsPayment GetBankPaymentWithPostalAccount()
        {
            var transactionId = this.DtaHeaderPart.BillId;
            var debtor = GetDebtor();
            var creditor = GetCreditorForBankPaymentWithPostalAccount();
            var creditorAccount = GetCreditorAccountForBankPaymentWithPostalAccount();
            var creditorFinancialInstitution = GetCreditorFinancialInstitutionForBankPaymentWithPostalAccount();
            var communication = GetCommunication();

            return new BankIsPayment(
                transactionId: transactionId,
                debtor: debtor,
                creditor: creditor,
                creditorAccount: creditorAccount,
                creditorFinancialInstitution: creditorFinancialInstitution,
                amount: GetAmount(),
                endToEndIdentification: GetEndToEndIdentification(),
                requestedExecutionDate: GetRequestedExecutionDate(),
                communication: communication,
                purpose: GetPaymentPurpose()
                );
        }

        /// <summary>
        /// Postal payments name the fixed BIC from GetCreditorFinancialInstitutionAsPostFinance as
        /// the institution and read the beneficiary account as a postal account.
        /// </summary>
        private DomesticPayment GetPostalPayment()
        {
            var transactionId = this.DtaHeaderPart.BillId;
            var debtor = GetDebtor();
            var creditor = GetCreditor();
            var creditorAccount = GetCreditorAccountForPostalPayment();
            var creditorFinancialInstitution = GetCreditorFinancialInstitutionAsPostFinance();
            var communication = GetCommunication();
            return new DomesticPayment(
                transactionId: transactionId,
                debtor: debtor,
                creditor: creditor,
                creditorAccount: creditorAccount,
                creditorFinancialInstitution: creditorFinancialInstitution,
                amount: GetAmount(),
                endToEndIdentification: GetEndToEndIdentification(),
                requestedExecutionDate: GetRequestedExecutionDate(),
                communication: communication,
                purpose: GetPaymentPurpose()
                );
        }

        /// <summary>
        /// Only the first ordering-party address line is passed on, and First throws if there is
        /// none. The clearing number comes from the header and the debited account from the 827
        /// part.
        /// </summary>
        private Debtor GetDebtor()
        {
            var debtorAddress = this.Dta827Part.OrderingPartyAddress.First();
            var debtorAccount = this.Dta827Part.AccountToBeDebited;

            var bankClearingNumber = this.DtaHeaderPart.OrderingPartyBankClearingNumber;

            return Builder.GetDebtor(debtorAddress, debtorAccount, bankClearingNumber);
        }

        /// <summary>
        /// The first beneficiary address line is the name and the remaining lines are the details.
        /// The country is always CH for 827 payments, and an empty address throws from First.
        /// </summary>
        private Creditor GetCreditor()
        {
            var completeCreditorAddress = new List<string>(this.Dta827Part.BeneficiaryAddress);
            var addressName = completeCreditorAddress.First();
            var addressDetails = completeCreditorAddress.Skip(1);
            var countryCode = "CH";

            return Builder.GetCreditor(addressName, addressDetails, countryCode);
        }

        /// <summary>
        /// Does the same name and details split as GetCreditor, but over the end-beneficiary
        /// address.
        /// </summary>
        private Creditor GetCreditorForBankPaymentWithPostalAccount()
        {
            var completeCreditorAddress = new List<string>(this.Dta827Part.EndBeneficiaryAddress);
            var addressName = completeCreditorAddress.First();
            var addressDetails = completeCreditorAddress.Skip(1);
            var countryCode = "CH";

            return Builder.GetCreditor(addressName, addressDetails, countryCode);
        }

        private IsBankAccount GetCreditorAccountForBankPayment()
        {
            var creditorAccount = this.Dta827Part.BeneficiaryAccountNumber;
            return Builder.GetIsBankAccount(creditorAccount);
        }

        private IsBankAccount GetCreditorAccountForBankPaymentWithPostalAccount()
        {
            var creditorAccount = this.Dta827Part.EndBeneficiaryAccountNumber;
            return Builder.GetIsBankAccount(creditorAccount);
        }


        private PostalAccount GetCreditorAccountForPostalPayment()
        {
            return Builder.GetPostalAccount(this.Dta827Part.BeneficiaryAccountNumber);
        }

        private Generator.CreditTransfer.DomesticIsBankFinancialInstitution GetCreditorFinancialInstitutionForBankPayment()
        {
            return Builder.GetDomesticIsBankFinancialInstitution(this.DtaHeaderPart.BeneficiaryBankClearingNumber);
        }

        private Generator.CreditTransfer.DomesticFinancialInstitution GetCreditorFinancialInstitutionAsPostFinance()
        {
            var postFinanceBic = "POFICHBEXXX";

            return Builder.GetDomesticFinancialInstitutionBic(postFinanceBic);
        }

        private Generator.CreditTransfer.DomesticIsBankFinancialInstitution GetCreditorFinancialInstitutionForBankPaymentWithPostalAccount()
        {
            var address = this.Dta827Part.BeneficiaryAddress.First();
            var accountNumber = this.Dta827Part.BeneficiaryAccountNumber;

            return Builder.GetDomesticIsBankFinancialInstitution(address, accountNumber);
        }

        private Communication GetCommunication()
        {
            var paymentReason = new List<string>(this.Dta827Part.PaymentReason);
            return Builder.GetCommunication(paymentReason);
        }

        /// <summary>
        /// The error path in GetPayment reads the amount again, so a failure here surfaces as the
        /// original exception rather than the wrapped one.
        /// </summary>
        private SwissFrancOrEuroAmount GetAmount()
        {
            var amountValue = this.Dta827Part.PaymentAmountValue;
            var amountCurrency = this.Dta827Part.PaymentAmountCurrency;

            return Builder.GetSwissFrancAmount(amountValue, amountCurrency);
        }

        /// <summary>
        /// 827 payments take their date from the header's requested processing date.
        /// </summary>
        private Generator.Tools.Date GetRequestedExecutionDate()
        {
            return Builder.GetRequestedExecutionDate(this.DtaHeaderPart.RequestedProcessingDate);
        }

        /// <summary>
        /// No 827 builder requests a charge bearer, so this override only throws if one is asked
        /// for.
        /// </summary>
        protected override RestrictedChargeBearer GetRestrictedChargeBearer()
        {
            throw new NotSupportedException("Charge bearer is not available for this payment type");
        }


        private enum PaymentType
        {
            BankPayment,
            PostalPayment,
            PostalOrder,
            BankPaymentWithPostalAccount
        }

        private readonly Dta827Part dta827Part;
    }
}
