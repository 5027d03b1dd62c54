/*
 * Read-position data. It exposes the hdcrypt_offsets_read struct through Instance, plus plain and
 * encrypted offsets, sizes and file sizes.
 */
using Crypt.Structs;

namespace Crypt
{
    public interface IReadOffsets
    {
        hdcrypt_offsets_read Instance { get; }
        ulong PlainOffset { get; }
        uint PlainSize { get; }
        ulong CryptFileSize { get; }
        ulong PlainFileSize { get; }
        ulong PlainBaOffset { get; }
        uint PlainBaSize { get; }
        ulong CryptReadOffset { get; }
        uint CryptReadSize { get; }
    }
}
