using System.Runtime.InteropServices;

namespace Crypt.Structs
{
    /// <summary>
    ///     Do not try to create a full instance with fields of this object. There is limit to the filename size in
    ///     directories.
    ///     To store longer filenames we combine the .hdcrypt file name with a seperate unencrypted file.
    ///     In this struct we also store that overflow file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct hdcrypt_dir_name
    {
        /// <summary>
        ///     The string extension we use for this file might NOT be null terminated.. Use the size of te loaded chunck to fetch
        ///     the data you need
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 209)]
        public string overflow_file_name;

        /// <summary>
        /// Declaration order and SizeConst values fix the native layout: 209 + 115 + 211 + 84 = 619
        /// single-byte ANSI bytes with no padding. A field must never be moved or resized on only
        /// one side.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 115, ArraySubType = UnmanagedType.I1)]
        public byte[] overflow_data;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 211)]
        public string directory_name;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 84)]
        public string key_file_name;

        #region Overrides and Equality

        public bool Equals(hdcrypt_dir_name other)
        {
            return overflow_file_name == other.overflow_file_name && Equals(overflow_data, other.overflow_data)
                                                                  && directory_name == other.directory_name &&
                                                                  key_file_name == other.key_file_name;
        }

        public override bool Equals(object obj)
        {
            // Null or any other type falls through to ValueType.Equals, which returns false.
            return obj is hdcrypt_dir_name dir_name ? Equals(dir_name) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Each partial hash is multiplied by 397 before the next is XORed in, so equal values
            // in different fields do not cancel out. A null field counts as 0.
            return ((((((overflow_file_name?.GetHashCode() ?? 0) * 397) ^
                       (overflow_data != null ? overflow_data.GetHashCode() : 0)) * 397) ^
                     (directory_name?.GetHashCode() ?? 0)) * 397) ^
                   (key_file_name?.GetHashCode() ?? 0);
        }

        public static bool operator ==(hdcrypt_dir_name left, hdcrypt_dir_name right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(hdcrypt_dir_name left, hdcrypt_dir_name right)
        {
            return !left.Equals(right);
        }

        #endregion Overrides and Equality
    }
}
