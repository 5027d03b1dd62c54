using Common.Extensions;
using System.Linq;
using System.Security.Cryptography;

namespace Common.WebDav.WNetAliasSanitizer
{
    /// <summary>
    /// Short hash that keeps distinct aliases apart once sanitizing has made them look alike.
    /// </summary>
    public class WNetAliasHash : IWNetAliasHash
    {
        private const int HashLengthInternal = 8;

        public int HashLength => HashLengthInternal;

        /// <summary>
        /// Gets a preliminary hash value based on a SHA-256 hash and is returned as a lowercase hexadecimal string with a length of HashLength.
        /// This value will be appended to certain drive letters or backup aliases to indicate that they have been sanitized.
        /// </summary>
        /// <param name="alias"></param>
        /// <returns>lowercase hexadecimal string with a length of HashLength</returns>
        public string ComputeHash(string alias)
        {
            // Hex of the SHA-256 digest, truncated to the first 8 characters.
            return string.Concat(SHA256.Create()
                .ComputeHash(alias.GetBytes())
                .Select(b => b.ToString("x2"))).Substring(0, HashLength);
        }
    }
}
