/*
 * Wraps a DateTime value so it can be compared, equated and formatted through an interface.
 */
using System;

namespace Common.Adapter
{
    [Infrastructure.NoIocRegistrationRequired]
    public interface IDateTime : IComparable<IDateTime>, IEquatable<IDateTime>
    {
        DateTime Instance { get; }

        string ToString(string format);
    }
}
