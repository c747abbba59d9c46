/*
 * Enumerates French and German with explicit values 0 and 1.
 */
namespace Quanotra.Pain.Converter
{
    internal enum Language
    {
        French = 0,
        German = 1,
    }
}
