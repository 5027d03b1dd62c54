/*
 * Turns a string into a single-segment byte sequence holding its UTF-8 encoding.
 */
using System.Buffers;
using System.Text;

namespace Hub.Security.Adapter;

public class ReadOnlySequenceConverter : IReadOnlySequenceConverter
{
    public ReadOnlySequence<byte> CreateFromString(string input) => new ReadOnlySequence<byte>(Encoding.UTF8.GetBytes(input));
}
