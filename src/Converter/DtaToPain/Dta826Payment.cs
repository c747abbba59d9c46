/*
 * Builds an IsrPayment from a header part and a Dta826Part. Each raw field is turned into a
 * generator type through Builder, and GetPayment passes them all to one constructor call. The bill
 * id and requested date come from the header. Debtor, account, reference, amount and creditor come
 * from the record part. The end-to-end identification and the payment purpose come from inherited
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;

using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Converter.DtaToPain
{

    public sealed class Dta826Payment : DtaPayment
    {
        private readonly Dta826Part dta826Part;

        /// <summary>
        /// dtaHeaderPart is checked as it is handed to the base constructor, because that argument
        /// is evaluated before this body runs.
        /// </summary>
        public Dta826Payment(DtaHeaderPart dtaHeaderPart, Dta826Part dta826Part) :
            base(dtaHeaderPart.ThrowIfNull("dtaHeaderPart"))
        {
            dta826Part.ThrowIfNull("dta826Part");

            this.dta826Part = dta826Part;
        }

        public Dta826Part Dta826Part
        {
            get
            {
                return this.dta826Part;
            }
        }

        public override Payment GetPayment()
        {
            try
            {
                return new IsrPayment(this.DtaHeaderPart.BillId, this.GetDebtor(), this.GetIsrAccount(), this.GetIsrReferenceNumber(),
                    this.GetAmount(), this.GetEndToEndIdentification(), this.GetRequestedExecutionDate(), this.GetCreditor(),
                    this.GetPaymentPurpose(), null);
            }
            catch(Exception e)
            {
                // When building fails, the amount and the ISR account are read again only to
                // describe the error. If the amount cannot be read, the original exception is
                // rethrown with its stack trace. If only the account fails, the message names the
                // amount. Otherwise it names both, and the original exception stays as
                // InnerException.
                decimal paymentAmount = 0.0M;
                string number = "";
                // ExceptionDispatchInfo.Throw rethrows e itself and keeps its original stack trace
                // instead of starting a new one.
                try { paymentAmount = GetAmount().Value.Value;  } catch(Exception) { ExceptionDispatchInfo.Throw(e); }
                try { number = GetIsrAccount().Number.Value;  } catch (Exception) { throw new Exception($"Error in payment  amount {paymentAmount}", e); }
                throw new Exception($"Error in payment for {number} with amount {paymentAmount}", e);
            }
        }

        private Debtor GetDebtor()
        {
            // Only the first ordering-party address line becomes the debtor's postal address; the
            // other lines are ignored.
            string postalAddress = this.Dta826Part.OrderingPartyAddress.First();
            string accountId = this.Dta826Part.AccountToBeDebited;
            string bankClearingNumber = this.DtaHeaderPart.OrderingPartyBankClearingNumber;

            return Builder.GetDebtor(postalAddress, accountId, bankClearingNumber);
        }

        private Creditor GetCreditor()
        {
            // The address is materialised once. The first line becomes line1 and the following
            // lines become line2, and the creditor country is always "CH".
            var address = this.Dta826Part.BeneficiaryAddress.ToList();
            string line1 = address.First();
            IEnumerable<string> line2 = address.Skip(1);
            string country = "CH";

            return Builder.GetCreditor(line1, line2, country);
        }

        private IsrAccount GetIsrAccount()
        {
            return Builder.GetIsrAccount(this.Dta826Part.BeneficiaryIsrAccountNumber);
        }

        private IsrReferenceNumber GetIsrReferenceNumber()
        {
            return Builder.GetIsrReferenceNumber(this.Dta826Part.IsrReferenceNumber);
        }

        private SwissFrancOrEuroAmount GetAmount()
        {
            decimal value = this.Dta826Part.PaymentAmountValue;
            string currency = this.Dta826Part.PaymentAmountCurrency;

            // The currency code from the record is passed along with the value, so Builder decides
            // whether the pair is accepted.
            return Builder.GetSwissFrancAmount(value, currency);
        }

        private Date GetRequestedExecutionDate()
        {
            return Builder.GetRequestedExecutionDate(this.DtaHeaderPart.RequestedProcessingDate);
        }

        protected override RestrictedChargeBearer GetRestrictedChargeBearer()
        {
            throw new NotImplementedException();
        }
    }
}
