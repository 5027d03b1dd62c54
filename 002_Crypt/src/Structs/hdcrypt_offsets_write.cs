/*
 * Mirrors an unmanaged record of sixteen offsets and sizes, grouped as a plain write range,
 * current sizes, two numbered read ranges each with crypt_ and plain_ fields, a crypt_ write range
 * and new sizes. Offsets and file sizes are 64-bit and chunk sizes are 32-bit, all kept in
 * declared order for marshaling. Equality compares all sixteen fields by value, and the hash
 * chains them with multiply-by-397-then-XOR.
 */
using System.Runtime.InteropServices;

namespace Crypt.Structs
{
    /// <summary>
    ///     All values are unencrypted file byte offsets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct hdcrypt_offsets_write
    {
        /// <summary>
        /// Under default packing each 32-bit size is padded out to eight bytes, so the sixteen
        /// fields marshal to 128 bytes; inserting or moving a field shifts every later offset that
        /// native code sees.
        /// </summary>
        public ulong plain_write_offset;

        public uint plain_write_size;

        public ulong crypt_file_size; // curr size

        public ulong plain_file_size;

        /// <summary>
        /// The _0 and _1 read ranges repeat the same four-field pattern of crypt offset, crypt
        /// size, plain offset and plain size, and their order here fixes their native offsets.
        /// </summary>
        public ulong crypt_read_0_offset;

        public uint crypt_read_0_size;

        public ulong plain_read_0_offset;

        public uint plain_read_0_size;

        public ulong crypt_read_1_offset;

        public uint crypt_read_1_size;

        public ulong plain_read_1_offset;

        public uint plain_read_1_size;

        public ulong crypt_write_offset;

        public uint crypt_write_size;

        public ulong crypt_file_size_new; // new size

        public ulong plain_file_size_new;

        public bool Equals(hdcrypt_offsets_write other)
        {
            return plain_write_offset == other.plain_write_offset && plain_write_size == other.plain_write_size &&
                   crypt_file_size == other.crypt_file_size && plain_file_size == other.plain_file_size
                   && crypt_read_0_offset == other.crypt_read_0_offset &&
                   crypt_read_0_size == other.crypt_read_0_size
                   && plain_read_0_offset == other.plain_read_0_offset &&
                   plain_read_0_size == other.plain_read_0_size
                   && crypt_read_1_offset == other.crypt_read_1_offset &&
                   crypt_read_1_size == other.crypt_read_1_size
                   && plain_read_1_offset == other.plain_read_1_offset &&
                   plain_read_1_size == other.plain_read_1_size
                   && crypt_write_offset == other.crypt_write_offset && crypt_write_size == other.crypt_write_size &&
                   crypt_file_size_new == other.crypt_file_size_new
                   && plain_file_size_new == other.plain_file_size_new;
        }

        public override bool Equals(object obj)
        {
            return obj is hdcrypt_offsets_write write ? Equals(write) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Folds the fields in declaration order; uint sizes are cast to int, so 4294967295
            // becomes -1, and each ulong hashes by folding its two 32-bit halves.
            return (((((((((((((((((((((((((((((plain_write_offset.GetHashCode() * 397) ^ (int) plain_write_size) * 397) ^
                              crypt_file_size.GetHashCode()) * 397) ^ plain_file_size.GetHashCode()) * 397) ^
                          crypt_read_0_offset.GetHashCode()) * 397) ^ (int) crypt_read_0_size) * 397) ^
                        plain_read_0_offset.GetHashCode()) * 397) ^ (int) plain_read_0_size) * 397) ^
                     crypt_read_1_offset.GetHashCode()) * 397) ^ (int) crypt_read_1_size) * 397) ^
                   plain_read_1_offset.GetHashCode()) * 397) ^ (int) plain_read_1_size) * 397) ^
                 crypt_write_offset.GetHashCode()) * 397) ^ (int) crypt_write_size) * 397) ^
                crypt_file_size_new.GetHashCode()) * 397) ^ plain_file_size_new.GetHashCode();
        }

        public static bool operator ==(hdcrypt_offsets_write left, hdcrypt_offsets_write right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(hdcrypt_offsets_write left, hdcrypt_offsets_write right)
        {
            return !left.Equals(right);
        }
    }
}
