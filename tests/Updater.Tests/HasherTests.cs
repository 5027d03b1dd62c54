/*
 * Hashes a temporary file with SHA-512 and checks that verification accepts the full hex digest in
 * either case and rejects a truncated digest or changed content.
 */
using System.IO;
using Updater.Common.Adapter;
using Updater.Common.Services;
using Xunit;

namespace Updater.Tests
{
    public class HasherTests
    {
        [Fact]
        public void ADownloadedFileMatchesOnlyItsFullSha512()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "setup");
            var hasher = new Hasher(new FileStreamFactory(), new SHA512Factory());
            try
            {
                var hash = hasher.Hash(path);
                // 128 hex characters are 64 bytes, the length of a SHA-512 digest.
                Assert.Equal(128, hash.Length);
                Assert.True(hasher.Verify(path, hash));
                Assert.True(hasher.Verify(path, hash.ToUpperInvariant()));
                Assert.False(hasher.Verify(path, hash.Substring(0, 126)));

                File.AppendAllText(path, "!");
                Assert.False(hasher.Verify(path, hash));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
