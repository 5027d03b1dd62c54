/*
 * Checks and clamps DateTimes against a UTC range whose upper bound lies 2^31−1 seconds after the
 * Unix epoch. Both bounds are inclusive, and results are always in UTC.
 */
using System;

namespace Sync.Services
{
    public class DatetimeTimestampService : IDatetimeTimestampService
    {
        private static readonly DateTime DateTimeTimestampMin =
            new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static readonly DateTime DateTimeTimetstampMax =
            new DateTime(2038, 1, 19, 3, 14, 7, DateTimeKind.Utc);

        public DateTime GetMinDatetimeUtc()
        {
            return DateTimeTimestampMin;
        }

        public DateTime GetMaxDatetimeUtc()
        {
            return DateTimeTimetstampMax;
        }

        public bool IsDatetimeOutOfRange(DateTime dateTime)
        {
            // Local or Unspecified kinds go through ToUniversalTime, which treats Unspecified as
            // local time.
            var dateTimeUtc = dateTime.Kind == DateTimeKind.Utc ? dateTime : dateTime.ToUniversalTime();

            return DateTime.Compare(dateTimeUtc, DateTimeTimestampMin) < 0 ||
                   DateTime.Compare(dateTimeUtc, DateTimeTimetstampMax) > 0;
        }

        public DateTime GetDatetimeInRangeUtc(DateTime dateTime)
        {
            var dateTimeUtc = dateTime.Kind == DateTimeKind.Utc ? dateTime : dateTime.ToUniversalTime();

            // Values below the minimum clamp to it and values above the maximum clamp to it.
            // In-range values come back converted to UTC.
            if (DateTime.Compare(dateTimeUtc, DateTimeTimestampMin) < 0)
            {
                return DateTimeTimestampMin;
            }

            if (DateTime.Compare(dateTimeUtc, DateTimeTimetstampMax) > 0)
            {
                return DateTimeTimetstampMax;
            }

            return dateTimeUtc;
        }
    }
}
