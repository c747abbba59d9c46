// Stand-in for the maker's common library (Quanotra.Common.Support), which no registry serves:
// only the argument checks that PainConverter calls.
using System;

namespace Quanotra.Common.Support.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Throws an <see cref="ArgumentNullException"/> when the value is null.
        /// </summary>
        /// <returns>The value, so that the check can stand inside an expression.</returns>
        public static T ThrowIfNull<T>(this T value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }

            return value;
        }
    }

    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }

    public static class ExceptionThrower
    {
        public static void ThrowIfNull(object value, string name)
        {
            value.ThrowIfNull(name);
        }

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> with the message when the test holds for the value.
        /// </summary>
        public static void ThrowIf<T>(T value, Func<T, bool> test, string message)
        {
            if (test(value))
            {
                throw new ArgumentException(message);
            }
        }
    }
}
