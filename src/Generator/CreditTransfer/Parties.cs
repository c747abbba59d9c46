/*
 * Holds the parties of a transfer and their postal addresses. Each is checked on construction and
 * writes itself into an XmlWriter that Payment.Write has already placed inside its PmtInf or
 * transaction. Debtor writes its name, account and agent as three sibling elements. Creditor and
 * the two Address kinds write a name and a PstlAdr, and each address subclass supplies the inner
 * lines in its own order.
 */
using System.Xml;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Generator.CreditTransfer
{
    /// <summary>
    /// The ordering party: its name, the account debited and the institution that holds it.
    /// </summary>
    public sealed class Debtor
    {
        private readonly ExtendedSwiftString1To70 name;
        private readonly DomesticAccount account;
        private readonly DomesticFinancialInstitution financialInstitution;

        public Debtor(ExtendedSwiftString1To70 name, DomesticAccount account, DomesticFinancialInstitution financialInstitution)
        {
            this.name = name.ThrowIfNull(nameof(name));
            this.account = account.ThrowIfNull(nameof(account));
            this.financialInstitution = financialInstitution.ThrowIfNull(nameof(financialInstitution));
        }

        internal void Write(XmlWriter writer)
        {
            // Dbtr carries only the name; the debtor's address is never written.
            writer.WriteElementPath(name.Value, "Dbtr", "Nm");
            writer.WriteStartElement("DbtrAcct");
            // The Id wrapper is written here because an account writes only its inner element,
            // IBAN or Othr/Id.
            writer.WriteStartElement("Id");
            account.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
            // The agent follows the account, giving the sibling order Dbtr, DbtrAcct, DbtrAgt.
            financialInstitution.Write(writer, "DbtrAgt");
        }
    }

    public sealed class Creditor
    {
        private readonly ExtendedSwiftString1To70 name;
        private readonly Address address;

        public Creditor(ExtendedSwiftString1To70 name, Address address = null)
        {
            this.name = name.ThrowIfNull(nameof(name));
            this.address = address;
        }

        internal void Write(XmlWriter writer)
        {
            writer.WriteStartElement("Cdtr");
            writer.WriteElementString("Nm", name.Value);
            // Without an address, Cdtr contains only Nm.
            address?.Write(writer);
            writer.WriteEndElement();
        }
    }

    public abstract class Address
    {
        protected Address(CountryCode country)
        {
            Country = country.ThrowIfNull(nameof(country));
        }

        /// <summary>
        /// Protected so that each subclass can place Ctry where its own element order needs it.
        /// </summary>
        protected CountryCode Country { get; }

        internal void Write(XmlWriter writer)
        {
            writer.WriteStartElement("PstlAdr");
            // Subclasses write only the lines; this method alone opens and closes PstlAdr.
            WriteLines(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the address's elements in the schema's order.
        /// </summary>
        protected abstract void WriteLines(XmlWriter writer);
    }

    /// <summary>
    /// An address given as post code and town.
    /// </summary>
    public sealed class StructuredAddress : Address
    {
        private readonly ExtendedSwiftString1To16 postCode;
        private readonly ExtendedSwiftString1To35 townName;

        public StructuredAddress(CountryCode country, ExtendedSwiftString1To16 postCode, ExtendedSwiftString1To35 townName) : base(country)
        {
            this.postCode = postCode.ThrowIfNull(nameof(postCode));
            this.townName = townName.ThrowIfNull(nameof(townName));
        }

        protected override void WriteLines(XmlWriter writer)
        {
            // Post code and town come before the country here, unlike UnstructuredAddress, which
            // writes Ctry first.
            writer.WriteElementString("PstCd", postCode.Value);
            writer.WriteElementString("TwnNm", townName.Value);
            writer.WriteElementString("Ctry", Country.Value);
        }
    }

    /// <summary>
    /// An address given as one or two free lines.
    /// </summary>
    public sealed class UnstructuredAddress : Address
    {
        private readonly ExtendedSwiftString1To70 line1;
        private readonly ExtendedSwiftString1To70 line2;

        public UnstructuredAddress(CountryCode country, ExtendedSwiftString1To70 line1, ExtendedSwiftString1To70 line2 = null) : base(country)
        {
            this.line1 = line1.ThrowIfNull(nameof(line1));
            // A null second line is allowed and leaves a single AdrLine.
            this.line2 = line2;
        }

        protected override void WriteLines(XmlWriter writer)
        {
            // Ctry comes before the address lines, and at most two AdrLine elements are written.
            writer.WriteElementString("Ctry", Country.Value);
            writer.WriteElementString("AdrLine", line1.Value);
            if (line2 != null)
            {
                writer.WriteElementString("AdrLine", line2.Value);
            }
        }
    }
}
