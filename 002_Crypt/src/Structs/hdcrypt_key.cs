/*
 * Holds a fixed-size block of key material as seven byte arrays that marshal in declared order to
 * 144 bytes (16+16+8+8+32+32+32), so the struct can be filled from or copied to unmanaged memory.
 * Equality and hashing both read array contents rather than array references, which keeps them
 * consistent: two instances filled from the same bytes compare equal and hash alike. The == and !=
 * operators route through the typed Equals, so every comparison path shares one rule.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Crypt.Structs
{
    /// <summary>
    ///     stream key struct. contains the data encryption key, the mac key and the name key.
    ///     Do not try to create a full instance with fields of this object. Makeing 'zero' instances for receiving data on
    ///     receiving side only.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct hdcrypt_key
    {
        /// <summary>
        /// Field order and SizeConst values fix the unmanaged layout; reordering or resizing any
        /// field shifts the offset of every field after it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U1)]
        private readonly byte[] nonce_key;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U1)]
        private readonly byte[] nonce_content;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.U1)]
        private readonly byte[] iv_name_forw;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.U1)]
        private readonly byte[] iv_name_back;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.U1)]
        private readonly byte[] key_dat;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.U1)]
        private readonly byte[] key_mac;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.U1)]
        private readonly byte[] key_name;

        /// <summary>
        ///     Do NOT use this constructor. hdcrypt_keys should never be constucted by our code. only for unit test purposes
        /// </summary>
        [Obsolete("Do NOT use this constructor. hdcrypt_keys should never be constucted by our code. only for unit test purposes")]
        public hdcrypt_key(byte[] keyDat, byte[] keyMac, byte[] nonceKey, byte[] nonceContent, byte[] keyName,
            byte[] ivNameForw, byte[] ivNameBack)
        {
            // The arrays are stored as given, not copied, and for marshaling each must have
            // exactly the length its SizeConst declares.
            key_dat = keyDat;
            key_mac = keyMac;
            nonce_key = nonceKey;
            nonce_content = nonceContent;
            iv_name_forw = ivNameForw;
            iv_name_back = ivNameBack;
            key_name = keyName;
        }

        public override bool Equals(object obj)
        {
            return obj is hdcrypt_key key ? Equals(key) : base.Equals(obj);
        }

        public bool Equals(hdcrypt_key other)
        {
            // Compares the byte contents of each field pair with SequenceEqual, stopping at the
            // first mismatch.
            return nonce_key.SequenceEqual(other.nonce_key)
                   && nonce_content.SequenceEqual(other.nonce_content)
                   && iv_name_forw.SequenceEqual(other.iv_name_forw)
                   && iv_name_back.SequenceEqual(other.iv_name_back)
                   && key_dat.SequenceEqual(other.key_dat)
                   && key_mac.SequenceEqual(other.key_mac)
                   && key_name.SequenceEqual(other.key_name);
        }

        public override int GetHashCode()
        {
            // Folds the seven content hashes with the multiply-by-397-then-XOR pattern, and a null
            // array contributes 0 instead of being hashed.
            return ((((((((((((nonce_key != null ? ArrayHash(nonce_key) : 0) * 397) ^
                            (nonce_content != null ? ArrayHash(nonce_content) : 0)) * 397) ^
                          (iv_name_forw != null ? ArrayHash(iv_name_forw) : 0)) * 397) ^
                        (iv_name_back != null ? ArrayHash(iv_name_back) : 0)) * 397) ^
                      (key_dat != null ? ArrayHash(key_dat) : 0)) * 397) ^
                    (key_mac != null ? ArrayHash(key_mac) : 0)) * 397) ^
                   (key_name != null ? ArrayHash(key_name) : 0);
        }

        /// <summary>
        /// Content-based polynomial hash that starts from 17 and, for each byte, multiplies by 31
        /// and adds the byte; for {1, 2} that gives 17*31+1 = 528, then 528*31+2 = 16370. The
        /// unchecked block lets long arrays wrap around int instead of throwing.
        /// </summary>
        private static int ArrayHash(byte[] data)
        {
            unchecked
            {
                int hash = 17;
                foreach (var b in data)
                    hash = hash * 31 + b;
                return hash;
            }
        }

        public static bool operator ==(hdcrypt_key left, hdcrypt_key right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(hdcrypt_key left, hdcrypt_key right)
        {
            return !(left == right);
        }
    }
}
