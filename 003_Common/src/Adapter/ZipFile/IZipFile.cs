/*
 * Wraps creating a zip archive from a directory, with a compression level and a base-directory
 * option.
 */
using System.IO.Compression;

namespace Common.Adapter.ZipFile
{
    public interface IZipFile
    {
        void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName, CompressionLevel compressionLevel, bool includeBaseDirectory);
    }
}
