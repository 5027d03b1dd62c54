/*
 * Zips a directory through ZipFile.CreateFromDirectory; includeBaseDirectory decides whether
 * entries sit under the directory's own name.
 */
using System.IO.Compression;

namespace Common.Adapter.ZipFile
{
    public class ZipFileAdapter : IZipFile
    {
        public void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName, CompressionLevel compressionLevel, bool includeBaseDirectory)
        {
            System.IO.Compression.ZipFile.CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName, compressionLevel, includeBaseDirectory);
        }
    }
}
