using System.Linq;

namespace Common.Enumerations.Helper
{
    public static class EnumerationExtensions
    {
        /// <summary>
        /// Tells whether the value equals one of the given values.
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }
    }
}
