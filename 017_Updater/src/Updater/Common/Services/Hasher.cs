/*
 * Computes and checks SHA-512 digests of files, with hashes written as hex strings. Hash returns
 * lowercase hex. Verify decodes an expected hex string and compares it byte by byte with the
 * file's digest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
    public class Hasher : IHasher
    {
        private readonly IFileStreamFactory _fileStreamFactory;
        private readonly ISHA512Factory _sha512Factory;

        public Hasher(IFileStreamFactory fileStreamFactory, ISHA512Factory sha512Factory)
        {
            _fileStreamFactory = fileStreamFactory;
            _sha512Factory = sha512Factory;
        }

        public bool Verify(string filePath, string hash)
        {
            using (IFileStream fileStream = _fileStreamFactory.New(filePath, FileMode.Open))
            using (ISHA512 sha512Cng = _sha512Factory.Create())
            {
                byte[] fileHash = sha512Cng.ComputeHash(fileStream);
                byte[] hashBytes = HexStringToByteArray(hash);
                // Zip stops at the shorter array, so the length test below is what rejects a hash
                // that is too short or too long.
                IEnumerable<bool> compare = fileHash.Zip(hashBytes, (left, right) => left == right);
                return fileHash.Length == hashBytes.Length && compare.All(b => b);
            }
        }

        public string Hash(string filePath)
        {
            using (IFileStream fileStream = _fileStreamFactory.New(filePath, FileMode.Open))
            using (ISHA512 sha512Cng = _sha512Factory.Create())
            {
                byte[] fileHash = sha512Cng.ComputeHash(fileStream);
                return ByteArrayToHexString(fileHash);
            }
        }

        private static string ByteArrayToHexString(byte[] bytes)
        {
            // Each byte becomes two lowercase hex digits; for example, bytes 0x0A and 0xFF give
            // "0aff".
            return string.Join(string.Empty, bytes.Select(b => string.Format("{0:x2}", b)));
        }

        private static byte[] HexStringToByteArray(string hex)
        {
            // Reads two characters at each even index, and either letter case parses. An
            // odd-length string throws when the last Substring runs past the end.
            return Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                .ToArray();
        }
    }
}
