/*
 * OPAE record kinds, ordered from Header through the numbered types to Footer, valued 0 to 9.
 */
namespace Quanotra.Pain.Converter.OpaeToPain
{
    public enum OpaeTransactionType
    {
        Header = 0,
        Opae22 = 1,
        Opae24 = 2,
        Opae27 = 3,
        Opae28 = 4,
        Opae32 = 5,
        Opae34 = 6,
        Opae37 = 7,
        Opae38 = 8,
        Footer = 9
    }
}
