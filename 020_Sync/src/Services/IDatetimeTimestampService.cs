/*
 * Gives UTC minimum and maximum dates, tests a DateTime against that range, and returns an
 * in-range UTC value for a given date.
 */
using System;

namespace Sync.Services;

public interface IDatetimeTimestampService
{
    DateTime GetMinDatetimeUtc();
    DateTime GetMaxDatetimeUtc();
    bool IsDatetimeOutOfRange(DateTime dateTime);
    DateTime GetDatetimeInRangeUtc(DateTime dateTime);
}
