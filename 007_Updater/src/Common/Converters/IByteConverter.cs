/*
 * Formats byte counts as short strings and exposes the number of bytes in OneGB.
 */
namespace Updater.Common.Converters
{
    public interface IByteConverter
    {
        string GetShortFormattedStringFromBytes(long bytes);
        long OneGB { get; }
    }
}
