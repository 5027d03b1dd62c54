/*
 * Turns a raw date string into a DateTime, or null.
 */
using System;

namespace WpdNet.Lib.Services
{
    public interface IDateTimeParser
    {
        DateTime? GetDate(string dateTimeValue);
    }
}
