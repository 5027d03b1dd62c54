/*
 * Hashes a file's content with MD5, feeding the opened file stream to the hash and returning
 * lower-case hex.
 */
using System.Security.Cryptography;

namespace App.Core.BackupAndRestore
{
    public class Md5Calculator : IMd5Calculator
    {
        public string Calculate(string filePath)
        {
            using var stream = File.OpenRead(filePath);
            return Convert.ToHexStringLower(MD5.HashData(stream));
        }
    }
}
