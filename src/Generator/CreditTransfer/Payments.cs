/*
 * Models one credit transfer per payment. Payment stores the validated fields of a single
 * transaction, and each sealed subclass narrows which account, creditor institution, amount,
 * charge bearer and remittance it accepts, and fixes its local instrument code.
 * CustomerCreditTransferInitiation.Write calls Write on each payment with a running number, and
 * Write emits one PmtInf block holding the debtor and exactly one CdtTrfTxInf. Optional fields
 * left null are omitted from the output, and elements are written in a fixed order.
 */
using System.Globalization;
using System.Xml;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Generator.CreditTransfer
{
    /// <summary>
    /// Member names are written verbatim as the Purp/Cd value through ToString, so renaming a
    /// member changes the output.
    /// </summary>
    public enum PaymentPurpose
    {
        SALA,
    }

    /// <summary>
    /// Who bears the charges of a transaction (ChrgBr).
    /// </summary>
    public enum RestrictedChargeBearer
    {
        /// <summary>
        /// Write maps these three members to DEBT, CRED and SHAR in the ChrgBr element.
        /// </summary>
        DebtorBearsAllTransactionCharges,
        CreditorBearsAllTransactionCharges,
        ChargesAreSharedBetweenDebtorAndCreditor,
    }

    /// <summary>
    /// An unstructured communication to the creditor.
    /// </summary>
    public sealed class Communication
    {
        public Communication(ExtendedSwiftString1To140 text)
        {
            Text = text.ThrowIfNull(nameof(text));
        }

        internal ExtendedSwiftString1To140 Text { get; }
    }

    /// <summary>
    /// A reference written as structured remittance, used only when the payment has no
    /// communication.
    /// </summary>
    public sealed class IsrReferenceNumber
    {
        public IsrReferenceNumber(SwiftString1To35 number)
        {
            Number = number.ThrowIfNull(nameof(number));
        }

        internal SwiftString1To35 Number { get; }
    }

    /// <summary>
    /// One credit transfer, written as a payment information (PmtInf) with its one transaction.
    /// </summary>
    public abstract class Payment
    {
        private readonly SwiftString1To35 transactionId;
        private readonly Debtor debtor;
        private readonly Creditor creditor;
        private readonly Account creditorAccount;
        private readonly FinancialInstitution creditorFinancialInstitution;
        /// <summary>
        /// Null means no ChrgBr element is written.
        /// </summary>
        private readonly RestrictedChargeBearer? chargeBearer;
        private readonly SwiftString1To35 endToEndIdentification;
        private readonly Date requestedExecutionDate;
        private readonly Communication communication;
        private readonly IsrReferenceNumber referenceNumber;
        private readonly PaymentPurpose? purpose;
        /// <summary>
        /// Proprietary local instrument code: CH01 for IsrPayment, CH03 for BankIsPayment and null
        /// for the other kinds, in which case PmtTpInf is left out.
        /// </summary>
        private readonly string localInstrument;

        protected Payment(string transactionId, Debtor debtor, Creditor creditor, Account creditorAccount,
            FinancialInstitution creditorFinancialInstitution, RestrictedChargeBearer? chargeBearer, Amount amount,
            SwiftString1To35 endToEndIdentification, Date requestedExecutionDate, Communication communication,
            IsrReferenceNumber referenceNumber, PaymentPurpose? purpose, string localInstrument)
        {
            // A null, empty or blank id becomes null, and then no InstrId is written. Any other
            // text must use the Swift set and have 1 to 35 characters, or construction throws. So
            // "  " is dropped, while "TX 1" is kept as given.
            this.transactionId = string.IsNullOrWhiteSpace(transactionId) ? null : new SwiftString1To35(transactionId);
            this.debtor = debtor.ThrowIfNull(nameof(debtor));
            // The creditor and the creditor institution are not checked and may be null; Write
            // then skips them.
            this.creditor = creditor;
            this.creditorAccount = creditorAccount.ThrowIfNull(nameof(creditorAccount));
            this.creditorFinancialInstitution = creditorFinancialInstitution;
            this.chargeBearer = chargeBearer;
            Amount = amount.ThrowIfNull(nameof(amount));
            this.endToEndIdentification = endToEndIdentification.ThrowIfNull(nameof(endToEndIdentification));
            this.requestedExecutionDate = requestedExecutionDate.ThrowIfNull(nameof(requestedExecutionDate));
            this.communication = communication;
            this.referenceNumber = referenceNumber;
            this.purpose = purpose;
            this.localInstrument = localInstrument;
        }

        /// <summary>
        /// Exposed so the message can add all amounts into its control sum.
        /// </summary>
        internal Amount Amount { get; }

        internal void Write(XmlWriter writer, int number)
        {
            writer.WriteStartElement("PmtInf");
            // The PmtInf id comes from the running number, so payment 3 becomes PMTINF-3.
            writer.WriteElementString("PmtInfId", "PMTINF-" + number.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("PmtMtd", "TRF");
            // Only the date part is written, as yyyy-MM-dd.
            writer.WriteElementString("ReqdExctnDt", requestedExecutionDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            debtor.Write(writer);

            writer.WriteStartElement("CdtTrfTxInf");
            writer.WriteStartElement("PmtId");
            // InstrId is optional and, when present, comes before the mandatory EndToEndId inside
            // PmtId.
            if (transactionId != null)
            {
                writer.WriteElementString("InstrId", transactionId.Value);
            }

            writer.WriteElementString("EndToEndId", endToEndIdentification.Value);
            writer.WriteEndElement();
            if (localInstrument != null)
            {
                writer.WriteElementPath(localInstrument, "PmtTpInf", "LclInstrm", "Prtry");
            }

            Amount.Write(writer);
            if (chargeBearer != null)
            {
                // Any value other than the first two members is written as SHAR.
                writer.WriteElementString("ChrgBr", chargeBearer == RestrictedChargeBearer.DebtorBearsAllTransactionCharges ? "DEBT"
                    : chargeBearer == RestrictedChargeBearer.CreditorBearsAllTransactionCharges ? "CRED" : "SHAR");
            }

            // The agent, the creditor and the creditor account follow the amount and the charge
            // bearer in this fixed order; of the three, only the account is always present.
            creditorFinancialInstitution?.Write(writer, "CdtrAgt");
            creditor?.Write(writer);
            writer.WriteStartElement("CdtrAcct");
            // As for the debtor, the Id wrapper is added here around the account's own element.
            writer.WriteStartElement("Id");
            creditorAccount.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
            if (purpose != null)
            {
                // With its single member, this enum always writes SALA here.
                writer.WriteElementPath(purpose.ToString(), "Purp", "Cd");
            }

            // A communication takes precedence: the reference is written only when the
            // communication is null, so a payment never carries both Ustrd and Strd.
            if (communication != null)
            {
                writer.WriteElementPath(communication.Text.Value, "RmtInf", "Ustrd");
            }
            else if (referenceNumber != null)
            {
                writer.WriteElementPath(referenceNumber.Number.Value, "RmtInf", "Strd", "CdtrRefInf", "Ref");
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// A payment with an ISR slip (orange slip): the creditor's ISR number and the ISR reference.
    /// </summary>
    public sealed class IsrPayment : Payment
    {
        /// <summary>
        /// No creditor institution and no communication are passed, so CdtrAgt is never written and
        /// the reference always reaches Strd/CdtrRefInf/Ref. CH01 becomes the local instrument.
        /// </summary>
        public IsrPayment(string transactionId, Debtor debtor, IsrAccount creditorAccount, IsrReferenceNumber referenceNumber,
            SwissFrancOrEuroAmount amount, SwiftString1To35 endToEndIdentification, Date requestedExecutionDate, Creditor creditor,
            PaymentPurpose? purpose, RestrictedChargeBearer? chargeBearer = null)
            : base(transactionId, debtor, creditor, creditorAccount, null, chargeBearer, amount, endToEndIdentification,
                  requestedExecutionDate, null, referenceNumber.ThrowIfNull(nameof(referenceNumber)), purpose, "CH01")
        {
        }
    }

    /// <summary>
    /// A domestic payment in Swiss francs or euros to a bank or postal account.
    /// </summary>
    public sealed class DomesticPayment : Payment
    {
        /// <summary>
        /// No charge bearer and no local instrument are passed, so neither ChrgBr nor PmtTpInf
        /// appears.
        /// </summary>
        public DomesticPayment(string transactionId, Debtor debtor, Creditor creditor, DomesticAccount creditorAccount,
            DomesticFinancialInstitution creditorFinancialInstitution, SwissFrancOrEuroAmount amount,
            SwiftString1To35 endToEndIdentification, Date requestedExecutionDate, Communication communication, PaymentPurpose? purpose)
            : base(transactionId, debtor, creditor, creditorAccount, creditorFinancialInstitution, null, amount,
                  endToEndIdentification, requestedExecutionDate, communication, null, purpose, null)
        {
        }
    }

    /// <summary>
    /// A payment with an IS slip (red slip) to a bank.
    /// </summary>
    public sealed class BankIsPayment : Payment
    {
        /// <summary>
        /// Same shape as a domestic payment, but with the IS bank account and institution types and
        /// local instrument CH03.
        /// </summary>
        public BankIsPayment(string transactionId, Debtor debtor, Creditor creditor, IsBankAccount creditorAccount,
            DomesticIsBankFinancialInstitution creditorFinancialInstitution, SwissFrancOrEuroAmount amount,
            SwiftString1To35 endToEndIdentification, Date requestedExecutionDate, Communication communication, PaymentPurpose? purpose)
            : base(transactionId, debtor, creditor, creditorAccount, creditorFinancialInstitution, null, amount,
                  endToEndIdentification, requestedExecutionDate, communication, null, purpose, "CH03")
        {
        }
    }

    /// <summary>
    /// A domestic payment in a currency other than the Swiss franc or the euro.
    /// </summary>
    public sealed class DomesticForeignCurrencyPayment : Payment
    {
        /// <summary>
        /// The charge bearer is not nullable here, so ChrgBr is always written for this kind.
        /// </summary>
        public DomesticForeignCurrencyPayment(string transactionId, Debtor debtor, Creditor creditor, DomesticAccount creditorAccount,
            DomesticForeignCurrencyFinancialInstitution creditorFinancialInstitution, RestrictedChargeBearer chargeBearer, ForeignAmount amount,
            SwiftString1To35 endToEndIdentification, Date requestedExecutionDate, Communication communication, PaymentPurpose? purpose)
            : base(transactionId, debtor, creditor, creditorAccount, creditorFinancialInstitution, chargeBearer, amount,
                  endToEndIdentification, requestedExecutionDate, communication, null, purpose, null)
        {
        }
    }

    /// <summary>
    /// A payment abroad, in any currency.
    /// </summary>
    public sealed class InternationalPayment : Payment
    {
        /// <summary>
        /// Private, so Create is the only way to build an instance from outside the class.
        /// </summary>
        private InternationalPayment(string transactionId, Debtor debtor, Creditor creditor, InternationalAccount creditorAccount,
            InternationalFinancialInstitution creditorFinancialInstitution, RestrictedChargeBearer chargeBearer, Amount amount,
            SwiftString1To35 endToEndIdentification, Date requestedExecutionDate, Communication communication, PaymentPurpose? purpose)
            : base(transactionId, debtor, creditor, creditorAccount, creditorFinancialInstitution, chargeBearer, amount,
                  endToEndIdentification, requestedExecutionDate, communication, null, purpose, null)
        {
        }

        public static InternationalPayment Create(string transactionId, Debtor debtor, Creditor creditor, InternationalAccount creditorAccount,
            InternationalFinancialInstitution creditorFinancialInstitution, RestrictedChargeBearer chargeBearer, Amount amount,
            SwiftString1To35 endToEndIdentification, Date requestedExecutionDate, Communication communication, PaymentPurpose? purpose)
        {
            // Passes the arguments through unchanged; unlike the other kinds, the amount may be
            // any Amount subclass.
            return new InternationalPayment(transactionId, debtor, creditor, creditorAccount, creditorFinancialInstitution,
                chargeBearer, amount, endToEndIdentification, requestedExecutionDate, communication, purpose);
        }
    }
}
