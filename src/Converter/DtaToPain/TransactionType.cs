/*
 * Record types a group header can declare, which DtaPayment dispatches on.
 */
namespace Quanotra.Pain.Converter.DtaToPain
{
    public enum TransactionType
    {
        TA826 = 0,
        TA827 = 1,
        TA830 = 2,
        TA836 = 3,
    }
}
