/*
 * Declares formatting a byte count as a short string, plus a one-gigabyte size property.
 */
namespace Updater.Common.Converters
{
  public interface IByteConverter
  {
    string GetShortFormattedStringFromBytes(long bytes);
    long OneGB { get; }
  }
}
