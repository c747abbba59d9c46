/*
 * Names the two input file kinds, DTA and OPAE.
 */
namespace Quanotra.Pain.Converter
{
    internal enum FileType
    {
        Dta,
        Opae
    }
}
