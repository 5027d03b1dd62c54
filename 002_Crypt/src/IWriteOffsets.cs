/*
 * Write-position data. It exposes the hdcrypt_offsets_write struct through Instance, with the
 * plain write range, the current file sizes, two read ranges, the encrypted write range, and the
 * file sizes after the write.
 */
using Crypt.Structs;

namespace Crypt
{
    public interface IWriteOffsets
    {
        hdcrypt_offsets_write Instance { get; }
        ulong PlainWriteOffset { get; }
        uint PlainWriteSize { get; }
        ulong CryptFileSize { get; }
        ulong PlainFileSize { get; }
        /// <summary>
        /// The 0 and 1 suffixes mark two separate read ranges, each with a crypt and a plain offset
        /// and size.
        /// </summary>
        ulong CryptReadOffset0 { get; }
        uint CryptReadSize0 { get; }
        ulong PlainReadOffset0 { get; }
        uint PlainReadSize0 { get; }
        ulong CryptReadOffset1 { get; }
        uint CryptReadSize1 { get; }
        ulong PlainReadOffset1 { get; }
        uint PlainReadSize1 { get; }
        ulong CryptWriteOffset { get; }
        uint CryptWriteSize { get; }
        ulong CryptFileSizeNew { get; }
        ulong PlainFileSizeNew { get; }
    }
}
