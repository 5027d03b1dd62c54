/*
 * Carries an int flag and a raw pointer in the sequential layout an unmanaged call expects.
 * Equality and hashing use the pointer value itself, so two pairs are equal only when they hold
 * the same flag and the same address, whatever the memory at that address contains.
 */
using System;
using System.Runtime.InteropServices;

namespace Crypt.Structs
{
    // We wrap all key pair data into a struct.
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct hdcrypt_key_pair
    {
        public int public_key_only;

        /// <summary>
        /// Nothing in this struct allocates or frees the memory this address refers to.
        /// </summary>
        public IntPtr key_data;

        public bool Equals(hdcrypt_key_pair other)
        {
            return public_key_only == other.public_key_only && key_data.Equals(other.key_data);
        }

        public override bool Equals(object obj)
        {
            return obj is hdcrypt_key_pair pair ? Equals(pair) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return public_key_only * 397 ^ key_data.GetHashCode();
        }

        public static bool operator ==(hdcrypt_key_pair left, hdcrypt_key_pair right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(hdcrypt_key_pair left, hdcrypt_key_pair right)
        {
            return !left.Equals(right);
        }
    }
}
