/*
 * Declares a conversion from a string into a byte ReadOnlySequence.
 */
using System.Buffers;

namespace Hub.Security.Adapter;

public interface IReadOnlySequenceConverter
{
    public ReadOnlySequence<byte> CreateFromString(string input);
}
