/*
 * Formats byte counts as long or short strings, with decimal places defaulting to one.
 */
namespace Common.Converters
{
    public interface IByteConverter
    {
        long OneGB { get; }
        string GetFormattedStringFromBytes(long bytes, int preservedDecimalPlaces = 1);
        string GetShortFormattedStringFromBytes(long bytes);
    }
}
