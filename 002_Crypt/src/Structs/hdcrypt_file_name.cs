using System.Runtime.InteropServices;

namespace Crypt.Structs
{
    /// <summary>
    ///     Do not try to create a full instance with fields of this object. There is limit to the filename size in files. To
    ///     store longer filenames we combine the .hdcrypt file name with a seperate unencrypted file.
    ///     In this struct we also store that overflow file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct hdcrypt_file_name
    {
        /// <summary>
        ///     The string extension we use for this file might NOT be null terminated.. Use the size of te loaded chunck to fetch
        ///     the data you need
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 209)]
        public string overflow_file_name;

        /// <summary>
        /// Declaration order and SizeConst values fix the native layout: 209 + 115 + 211 + 252 =
        /// 787 single-byte ANSI bytes with no padding. The first three sizes match
        /// hdcrypt_dir_name, but key_file_name here is 252 bytes, not 84.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 115, ArraySubType = UnmanagedType.I1)]
        public byte[] overflow_data;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 211)]
        public string data_file_name;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 252)]
        public string key_file_name;

        #region Overrides and Equality

        public bool Equals(hdcrypt_file_name other)
        {
            return overflow_file_name == other.overflow_file_name && Equals(overflow_data, other.overflow_data)
                                                                  && data_file_name == other.data_file_name &&
                                                                  key_file_name == other.key_file_name;
        }

        public override bool Equals(object obj)
        {
            // Null or any other type falls through to ValueType.Equals, which returns false.
            return obj is hdcrypt_file_name file_name ? Equals(file_name) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // A null field counts as 0, so an instance with every field null hashes to 0.
            return ((((((overflow_file_name != null ? overflow_file_name.GetHashCode() : 0) * 397) ^
                       (overflow_data != null ? overflow_data.GetHashCode() : 0)) * 397) ^
                     (data_file_name != null ? data_file_name.GetHashCode() : 0)) * 397) ^
                   (key_file_name != null ? key_file_name.GetHashCode() : 0);
        }

        public static bool operator ==(hdcrypt_file_name left, hdcrypt_file_name right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(hdcrypt_file_name left, hdcrypt_file_name right)
        {
            return !left.Equals(right);
        }

        #endregion Overrides and Equality
    }
}
