using System.Xml;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Generator.CreditTransfer
{
    /// <summary>
    /// An account as the message identifies it (the content of an account's Id element).
    /// </summary>
    public interface Account
    {
        void WriteXml(XmlWriter writer);
    }

    /// <summary>
    /// An account that a domestic payment may credit.
    /// </summary>
    public interface DomesticAccount : Account
    {
    }

    /// <summary>
    /// An account that a payment abroad may credit.
    /// </summary>
    public interface InternationalAccount : Account
    {
    }

    /// <summary>
    /// An account that an IS bank payment may credit.
    /// </summary>
    public interface IsBankAccount : Account
    {
    }

    public sealed class IbanAccount : DomesticAccount, InternationalAccount, IsBankAccount
    {
        public IbanAccount(Iban iban)
        {
            Iban = iban.ThrowIfNull(nameof(iban));
        }

        public Iban Iban { get; }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("IBAN", Iban.Value);
        }
    }

    /// <summary>
    /// An account identified by a number other than an IBAN.
    /// </summary>
    public abstract class NumberAccount : Account
    {
        protected NumberAccount(RestrictedString number)
        {
            Number = number.ThrowIfNull(nameof(number));
        }

        public RestrictedString Number { get; }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementPath(Number.Value, "Othr", "Id");
        }
    }

    public sealed class BankAccount : NumberAccount, DomesticAccount, InternationalAccount, IsBankAccount
    {
        public BankAccount(ExtendedSwiftString1To34 number) : base(number) { }
    }

    public sealed class PostalAccount : NumberAccount, DomesticAccount
    {
        public PostalAccount(ExtendedSwiftString1To34 number) : base(number) { }
    }

    /// <summary>
    /// The ISR participant number of the creditor.
    /// </summary>
    public sealed class IsrAccount : NumberAccount
    {
        public IsrAccount(ExtendedSwiftString1To34 number) : base(number) { }
    }

    /// <summary>
    /// The 27-character code line of an IS bank payment slip.
    /// </summary>
    public sealed class IsBankCodeLine : NumberAccount, IsBankAccount
    {
        public IsBankCodeLine(ExtendedSwiftString27 codeLine) : base(codeLine) { }
    }

    internal static class XmlWriterExtensions
    {
        /// <summary>
        /// Writes the value inside the nested elements, the outermost first.
        /// </summary>
        internal static void WriteElementPath(this XmlWriter writer, string value, params string[] names)
        {
            foreach (string name in names)
            {
                writer.WriteStartElement(name);
            }

            writer.WriteString(value);
            foreach (string name in names)
            {
                writer.WriteEndElement();
            }
        }
    }
}
