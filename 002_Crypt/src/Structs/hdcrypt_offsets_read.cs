/*
 * Mirrors an unmanaged record of eight offsets and sizes, with 64-bit offsets and file sizes and
 * 32-bit chunk sizes, kept in declared order. Equality compares all eight fields by value, and the
 * hash chains them with multiply-by-397-then-XOR.
 */
using System.Runtime.InteropServices;

namespace Crypt.Structs
{
    /// <summary>
    ///     All values are unencrypted file byte offsets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct hdcrypt_offsets_read
    {
        /// <summary>
        /// Under default packing each 32-bit size is followed by four bytes of padding before the
        /// next 64-bit value, giving a 64-byte record; any native counterpart must use the same
        /// field order and packing.
        /// </summary>
        public ulong plain_offset;

        public uint plain_size;

        public ulong crypt_file_size;

        public ulong plain_file_size;

        public ulong plain_ba_offset; // buffer_array...NOT file offset

        public uint plain_ba_size;

        public ulong crypt_read_offset;

        public uint crypt_read_size;

        public bool Equals(hdcrypt_offsets_read other)
        {
            return plain_offset == other.plain_offset && plain_size == other.plain_size &&
                   crypt_file_size == other.crypt_file_size && plain_file_size == other.plain_file_size
                   && plain_ba_offset == other.plain_ba_offset && plain_ba_size == other.plain_ba_size &&
                   crypt_read_offset == other.crypt_read_offset && crypt_read_size == other.crypt_read_size;
        }

        public override bool Equals(object obj)
        {
            return obj is hdcrypt_offsets_read read ? Equals(read) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Each uint is cast to int, so 4294967295 enters the hash as -1, while each ulong hash
            // folds its upper and lower 32 bits together.
            return (((((((((((((plain_offset.GetHashCode() * 397) ^ (int) plain_size) * 397) ^
                              crypt_file_size.GetHashCode()) * 397) ^ plain_file_size.GetHashCode()) * 397) ^
                          plain_ba_offset.GetHashCode()) * 397) ^ (int) plain_ba_size) * 397) ^
                      crypt_read_offset.GetHashCode()) * 397) ^ (int) crypt_read_size;
        }

        public static bool operator ==(hdcrypt_offsets_read left, hdcrypt_offsets_read right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(hdcrypt_offsets_read left, hdcrypt_offsets_read right)
        {
            return !left.Equals(right);
        }
    }
}
