using System;
using System.IO;
using System.Linq;
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
	/// <summary>
	/// Hashing services for files.
	/// </summary>
	public class Hasher : IHasher
	{
	    private readonly IFileStreamFactory _fileStreamFactory;
	    private readonly ISHA512Factory _sha512Factory;

	    public Hasher(IFileStreamFactory fileStreamFactory, ISHA512Factory sha512Factory)
	    {
	        _fileStreamFactory = fileStreamFactory;
	        _sha512Factory = sha512Factory;
	    }

		/// <summary>
		/// Verify sha512 hash of file against a hex encoded hash string by comparing byte by byte.
		/// </summary>
		public bool Verify(string filePath, string hash)
		{
            // Opens the existing file; a missing file throws rather than returning false.
            using (var fileStream = _fileStreamFactory.New(filePath, FileMode.Open))
            {
                using (var sha512Managed = _sha512Factory.Create())
                {
                    var computedFileHash = sha512Managed.ComputeHash(fileStream);
                    // The hex string must have even length and only hex digits, otherwise Convert
                    // throws.
                    var expectedFileHash = HexStringToByteArray(hash);

                    // The length check is needed because Zip stops at the shorter array, so a
                    // truncated hash would otherwise match. SHA-512 gives 64 bytes, which is 128
                    // hex characters.
                    return computedFileHash.Length == expectedFileHash.Length
                        && computedFileHash.Zip(expectedFileHash, (left, right) => left == right).All(b => b);
                }
            }
		}

		/// <summary>
		/// Hash file with sha512 algorithm.
		/// </summary>
		public string Hash(string filePath)
		{
		    using (var fileStream = _fileStreamFactory.New(filePath, FileMode.Open))
		    {
		        using (var sha512Managed = _sha512Factory.Create())
		        {
		            var hash = sha512Managed.ComputeHash(fileStream);
		            return ByteArrayToHexString(hash);
		        }
		    }
		}

		/// <summary>
		/// Converts byte array to hex encoded string.
		/// </summary>
		private static string ByteArrayToHexString(byte[] bytes)
		{
			// Two lowercase digits per byte, for example 10 becomes 0a.
			return string.Join(string.Empty, bytes.Select(b => $"{b:x2}"));
		}

		/// <summary>
		/// Converts hex string to byte array.
		/// </summary>
		private static byte[] HexStringToByteArray(string hex)
		{
			// Takes every even index and parses two characters from it, for example "0aff" gives
			// 10 and 255.
			return Enumerable.Range(0, hex.Length)
				.Where(x => x % 2 == 0)
				.Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
				.ToArray();
		}
	}
}
