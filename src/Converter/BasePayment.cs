namespace Quanotra.Pain.Converter
{
    using System.Configuration;
    using System.Diagnostics;
    using Quanotra.Pain.Generator;
    using Quanotra.Pain.Generator.CreditTransfer;

    /// <summary>
    /// Base class for payment.
    /// </summary>
    public abstract class BasePayment
    {
        /// <summary>
        /// Chooses between the salary and the non-salary appSettings key for the charge bearer
        /// override.
        /// </summary>
        private readonly bool isSalary;

        /// <summary>
        /// Initializes a new instance of the <see cref="BasePayment"/> class.
        /// </summary>
        /// <param name="isSalary">A value indicating whether this instance is a salary payout.</param>
        protected BasePayment(bool isSalary)
        {
            this.isSalary = isSalary;
        }
        /// <summary>
        /// Gets a <see cref="Quanotra.Pain.Generator.CreditTransfer.RestrictedChargeBearer" /> that determines
        /// who takes care of the fees (sender, receiver, both).
        /// </summary>
        /// <returns>
        /// The <see cref="Quanotra.Pain.Generator.CreditTransfer.RestrictedChargeBearer" />.
        /// </returns>
        protected abstract RestrictedChargeBearer GetRestrictedChargeBearer();

        /// <summary>
        /// Gets the <see cref="Quanotra.Pain.Generator.CreditTransfer.RestrictedChargeBearer" />.
        /// </summary>
        /// <returns>
        /// The <see cref="Quanotra.Pain.Generator.CreditTransfer.RestrictedChargeBearer" />.
        /// </returns>
        protected RestrictedChargeBearer GetChargeBearer()
        {
            // Derived classes call this rather than GetRestrictedChargeBearer, so that a
            // configured override takes precedence over the record's own rule.
            RestrictedChargeBearer restrictedChargeBearer = this.GetChargeBearerOrUseOverride();

            Trace.WriteLine("Quanotra.Pain.Converter: ChargeBearer is " + restrictedChargeBearer.ToString());

            return restrictedChargeBearer;
        }

        /// <summary>
        /// Gets the charge bearer in one of two ways.
        /// First, check if we have an override and use that if available.
        /// Otherwise, call our derived class' method for determining it.
        /// </summary>
        /// <returns>
        /// The <see cref="Quanotra.Pain.Generator.CreditTransfer.RestrictedChargeBearer" />.
        /// </returns>
        private RestrictedChargeBearer GetChargeBearerOrUseOverride()
        {
            // Salary and other payments read separate keys, so each can be overridden on its own.
            string key = this.isSalary ? "SalChargeBearer" : "FacChargeBearer";
            string chargeBearerString = ConfigurationManager.AppSettings[key];
            // A missing or empty setting falls back to the derived class's rule.
            if (string.IsNullOrEmpty(chargeBearerString))
            {
                return this.GetRestrictedChargeBearer();
            }

            // Matching ignores case, so "Shared" and "SHARED" both work. Any other value falls
            // back to the derived rule instead of failing.
            switch (chargeBearerString.ToLowerInvariant())
            {
                case "debtor":
                    return RestrictedChargeBearer.DebtorBearsAllTransactionCharges;

                case "creditor":
                    return RestrictedChargeBearer.CreditorBearsAllTransactionCharges;

                case "shared":
                    return RestrictedChargeBearer.ChargesAreSharedBetweenDebtorAndCreditor;

                default:
                    return this.GetRestrictedChargeBearer();
            }
        }
    }
}
