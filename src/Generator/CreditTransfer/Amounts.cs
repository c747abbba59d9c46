/*
 * Amounts are built in two steps: AmountValue rejects anything not above zero, and Amount pairs it
 * with a validated CurrencyCode. The subclasses fix or leave open the currency, so each payment
 * kind can require the one it accepts. Amount.Write emits the Amt/InstdAmt element that
 * Payment.Write places in each transaction.
 */
using System;
using System.Globalization;
using System.Xml;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Generator.CreditTransfer
{
    /// <summary>
    /// The value of an amount: above zero.
    /// </summary>
    public sealed class AmountValue
    {
        public AmountValue(decimal value)
        {
            // Zero and negative values both throw, so 0m and -5m fail while 0.01m passes.
            if (value <= 0)
            {
                throw new ArgumentException($"Invalid amount {value}");
            }

            Value = value;
        }

        public decimal Value { get; }
    }

    public class Amount
    {
        private readonly CurrencyCode currency;

        public Amount(AmountValue value, CurrencyCode currency)
        {
            Value = value.ThrowIfNull(nameof(value));
            this.currency = currency.ThrowIfNull(nameof(currency));
        }

        public AmountValue Value { get; }

        internal void Write(XmlWriter writer)
        {
            writer.WriteStartElement("Amt");
            writer.WriteStartElement("InstdAmt");
            writer.WriteAttributeString("Ccy", currency.Value);
            // Invariant culture keeps a period as the separator whatever the thread culture, and
            // decimal keeps its scale, so 12.50m is written as "12.50".
            writer.WriteString(Value.Value.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }

    public abstract class SwissFrancOrEuroAmount : Amount
    {
        /// <summary>
        /// The code is passed as a string and wrapped here, so it still goes through CurrencyCode's
        /// three-capital-letter check.
        /// </summary>
        protected SwissFrancOrEuroAmount(AmountValue value, string currency) : base(value, new CurrencyCode(currency)) { }
    }

    public sealed class SwissFrancAmount : SwissFrancOrEuroAmount
    {
        public SwissFrancAmount(AmountValue value) : base(value, "CHF") { }
    }

    public sealed class EuroAmount : SwissFrancOrEuroAmount
    {
        public EuroAmount(AmountValue value) : base(value, "EUR") { }
    }

    /// <summary>
    /// An amount in any currency, for the payments whose currency the caller chooses.
    /// </summary>
    public sealed class ForeignAmount : Amount
    {
        public ForeignAmount(AmountValue value, CurrencyCode currency) : base(value, currency) { }
    }
}
