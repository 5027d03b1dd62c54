/*
 * Turns a byte count into short text such as "1.5 KB". It picks the largest binary unit (powers of
 * 1024) that fits and truncates, rather than rounds, to one decimal place. Each unit helper
 * divides by its constant through DivideRounded and RoundToFloor.
 */
using System;

namespace Updater.Common.Converters
{
  public class ByteConverter : IByteConverter
  {
    public const long OneB     = 1L;
    public const long OneKB    = 1024L;
    public const long OneMB    = 1048576L;
    public const long OneGB    = 1073741824L;
    public const long OneTB    = 1099511627776L;

    long IByteConverter.OneGB
    {
      get
      {
        return OneGB;
      }
    }

    public string GetShortFormattedStringFromBytes(long bytes)
    {
      // Values under 1024, zero and negatives included, print as whole bytes; for example, 1023
      // gives "1023 B".
      if (bytes < OneKB)
      {
        return $"{bytes} B";
      }
      if (bytes < OneMB)
      {
        // Example: 1048575 bytes is 1023.999 KB, which is floored to 1023.9, so the text is
        // "1023.9 KB" rather than 1024.0.
        return $"{KBFromB(bytes, 1):F1} KB";
      }
      if (bytes < OneGB)
      {
        return $"{MBFromB(bytes, 1):F1} MB";
      }
      if (bytes < OneTB)
      {
        return $"{(GBFromB(bytes, 1)):F1} GB";
      }
      // Every count from 1 TB upward stays in TB, however large.
      return $"{(TBFromB(bytes, 1)):F1} TB";
    }

    private double KBFromB(long bytes, int preservedDecimalPlaces)
    {
      return DivideRounded(bytes, OneKB, preservedDecimalPlaces);
    }

    private double MBFromB(long bytes, int preservedDecimalPlaces)
    {
      return DivideRounded(bytes, OneMB, preservedDecimalPlaces);
    }

    private double GBFromB(long bytes, int preservedDecimalPlaces)
    {
      return DivideRounded(bytes, OneGB, preservedDecimalPlaces);
    }

    private double TBFromB(long bytes, int preservedDecimalPlaces)
    {
      return DivideRounded(bytes, OneTB, preservedDecimalPlaces);
    }

    private double DivideRounded(long divident, long divisor, int preservedDecimalPlaces)
    {
      return RoundToFloor((double) divident / divisor, preservedDecimalPlaces);
    }

    private double RoundToFloor(double d, int preservedDecimalPlaces)
    {
      var correctionFactor = Math.Pow(10, preservedDecimalPlaces);
      // Scaling by 10^places before Math.Floor keeps that many decimals: 1.57 with one place gives
      // floor(15.7)/10 = 1.5.
      return Math.Floor(correctionFactor * d) / correctionFactor;
    }
  }
}
