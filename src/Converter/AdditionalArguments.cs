namespace Quanotra.Pain.Converter
{
    using System.Collections.Generic;

    /// <summary>
    /// Some parameters passed on the command line are those that need to be treated individually.
    /// This class tells us if such parameters exist.
    /// </summary>
    internal class AdditionalArguments
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdditionalArguments"/> class.
        /// </summary>
        /// <param name="billIds">The supplied bill IDs.</param>
        public AdditionalArguments(IEnumerable<string> billIds)
        {
            // The sequence is kept as given, without copying or a null check. A lazy query is
            // re-evaluated each time BillIds is enumerated.
            this.BillIds = billIds;
        }

        /// <summary>
        /// Gets any supplied bill IDs.
        /// </summary>
        /// <value>
        /// The bill IDs.
        /// </value>
        public IEnumerable<string> BillIds { get; }
    }
}
