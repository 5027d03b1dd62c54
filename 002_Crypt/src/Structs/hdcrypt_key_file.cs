/*
 * Pairs a 32-bit size with a 559-byte buffer in a sequential layout for marshaling. Equality uses
 * object.Equals on the array, which for arrays compares references, so two instances with
 * identical bytes in separate arrays are unequal; GetHashCode likewise uses the array's reference
 * hash, which keeps the two consistent.
 */
using System.Runtime.InteropServices;

namespace Crypt.Structs
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct hdcrypt_key_file
    {
        public uint size;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 559, ArraySubType = UnmanagedType.U1)]
        public byte[] data;

        public bool Equals(hdcrypt_key_file other)
        {
            return size == other.size && Equals(data, other.data);
        }

        public override bool Equals(object obj)
        {
            return obj is hdcrypt_key_file file ? Equals(file) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The product size * 397u wraps inside the unchecked block before the cast to int;
                // for size 3 it is 1191, which is then XORed with the array's hash.
                return (int) (size * 397u) ^ (data != null ? data.GetHashCode() : 0);
            }
        }

        public static bool operator ==(hdcrypt_key_file left, hdcrypt_key_file right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(hdcrypt_key_file left, hdcrypt_key_file right)
        {
            return !left.Equals(right);
        }
    }
}
