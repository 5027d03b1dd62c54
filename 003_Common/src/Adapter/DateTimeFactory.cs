using System;

namespace Common.Adapter;

// This class is needed to setup a mock as a dependency in the constructor
public class DateTimeFactory : IDateTimeFactory
{
    /// <summary>
    /// Each read takes a fresh clock sample, so two reads can differ.
    /// </summary>
    public IDateTime Now => new DateTimeAdapter(DateTime.Now);

    public IDateTime Today => new DateTimeAdapter(DateTime.Today);

    public IDateTime UtcNow => new DateTimeAdapter(DateTime.UtcNow);
}
