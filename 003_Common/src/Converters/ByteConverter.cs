using System;

namespace Common.Converters
{
    /// <summary>
    /// Formats sizes with binary units, where 1 KB is 1024 B. Values are truncated, not rounded:
    /// 1535 B with one decimal place is "1.4 KB". The number format follows the current culture.
    /// </summary>
    public class ByteConverter : IByteConverter
    {
        public const long OneKB = 1024L;
        public const long OneMB = OneKB * 1024;
        public const long OneGB = OneMB * 1024;
        public const long OneTB = OneGB * 1024;

        long IByteConverter.OneGB => OneGB;

        public string GetShortFormattedStringFromBytes(long bytes)
        {
            return GetFormattedStringFromBytes(bytes, 1);
        }

        /// <summary>
        /// Below 1 KB, and for negative input, the value shows as whole bytes.
        /// </summary>
        public string GetFormattedStringFromBytes(long bytes, int preservedDecimalPlaces)
        {
            if (bytes < OneKB)
            {
                return $"{bytes} B";
            }

            var (divisor, unit) = bytes < OneMB ? (OneKB, "KB") : bytes < OneGB ? (OneMB, "MB") : bytes < OneTB ? (OneGB, "GB") : (OneTB, "TB");
            var factor = Math.Pow(10, preservedDecimalPlaces);
            var value = Math.Floor((double)bytes / divisor * factor) / factor;
            return value.ToString("F" + preservedDecimalPlaces) + " " + unit;
        }
    }
}
