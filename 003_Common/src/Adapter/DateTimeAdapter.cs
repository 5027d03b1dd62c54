/*
 * Wraps one DateTime value behind an interface; equality and ordering compare the wrapped values.
 */
using System;

namespace Common.Adapter;

//Wraps System.DateTime
public class DateTimeAdapter : IDateTime
{
    public DateTime Instance { get; }

    public DateTimeAdapter(DateTime dateTime)
    {
        Instance = dateTime;
    }

    public string ToString(string format)
    {
        return Instance.ToString(format);
    }

    public bool Equals(IDateTime? other)
    {
        // A null other becomes a null object, so Equals returns false.
        return Instance.Equals((DateTime?)other?.Instance);
    }

    public int CompareTo(IDateTime? other)
    {
        // A null other makes this instance compare as greater, giving a positive result.
        return Instance.CompareTo((DateTime?)other?.Instance);
    }
}
