/*
 * Turns a date string from a device into a DateTime in three steps, in order. First comes a
 * culture-dependent DateTime.TryParse. Then comes an exact parse, with the invariant culture,
 * against a fixed custom format plus every pattern of the installed UI culture. Last comes the
 * Unix epoch as a fallback. GetDate therefore never returns null.
 */
namespace WpdNet.Lib.Services
{
    using System;
    using System.Globalization;
    using System.Linq;

    public class DateTimeParser : IDateTimeParser
    {
        /// <summary>
        /// Year, month and day separated by slashes, then a colon, then time with three fractional
        /// second digits.
        /// </summary>
        private static readonly string[] CustomDateTimeFormats =
        {
            "yyyy/MM/dd:HH:mm:ss.fff"
        };

        public DateTime? GetDate(string dateTimeValue)
        {
            var parsedDateTime = TrySimpleParse(dateTimeValue);

            parsedDateTime = parsedDateTime ?? TrySpecializedParse(dateTimeValue);

            return parsedDateTime ?? LinuxMinDate();
        }

        private static DateTime? TrySimpleParse(string dateTimeValue)
        {
            if (DateTime.TryParse(dateTimeValue, out DateTime parsedDateTime))
            {
                return parsedDateTime;
            }

            return null;
        }

        private static DateTime? TrySpecializedParse(string dateTimeValue)
        {
            // AllowWhiteSpaces lets leading, trailing and inner spaces pass, while the culture
            // used to read the patterns is invariant.
            if (DateTime.TryParseExact(dateTimeValue, GetAllowedDateTimeFormats(), 
                CultureInfo.InvariantCulture,
                DateTimeStyles.AllowWhiteSpaces, out DateTime parsedDateTime))
            {
                return parsedDateTime;
            }

            return null;
        }

        private static DateTime LinuxMinDate()
        {
            // The fallback is marked Utc, while parsed values keep whatever Kind the parse gives
            // them.
            return DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);
        }

        private static string[] GetAllowedDateTimeFormats()
        {
            // Union keeps the custom format first and drops duplicate patterns; the array is
            // rebuilt on every call.
            return CustomDateTimeFormats
                .Union(CultureInfo.InstalledUICulture.DateTimeFormat.GetAllDateTimePatterns())
                .Distinct()
                .ToArray();
        }
    }
}
