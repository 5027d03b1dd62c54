/*
 * Name tests for encrypted storage. A container folder is recognised by its prefix, its ".c"
 * suffix and an exact length. A path is encrypted when any '/'-separated segment is a container,
 * and key, overflow and data files are recognised by suffix. All comparisons ignore case.
 */
using System;
using System.Globalization;
using System.Linq;
using Crypt;

namespace Core.Utils
{
    public static class CryptNameExtension
    {
        private const char ApiPathSeparator = '/';

        /// <summary>
        /// The required length is one less than the constant.
        /// </summary>
        public static bool IsContainerName(this string name) =>
            name.StartsWith("D_HDTLRN_", true, CultureInfo.InvariantCulture) &&
            name.EndsWith(".c", true, CultureInfo.InvariantCulture) &&
            name.Length == Constants.HDCRYPT_RAND_TL_DIR_NAME_SIZE - 1;

        public static bool IsCryptPath(this string path) =>
            path.Split(ApiPathSeparator).Any(element => element.IsContainerName());

        public static bool IsKeyFileName(this string name) => name.EndsWith(".0.k", true, CultureInfo.InvariantCulture);
        
        public static bool IsOverflowFileName(this string name) => name.EndsWith(".n", true, CultureInfo.InvariantCulture);
        
        public static bool IsEncryptedFileName(this string name) => name.EndsWith(".0.d", true, CultureInfo.InvariantCulture);
    }
}
