/*
 * Writes one file into a new zip archive as its only entry, named by the source file's bare name.
 * FileMode.Create overwrites any existing archive. The source is opened with ReadWrite sharing, so
 * a file that another writer still holds open can still be read.
 */
using System.IO;
using System.IO.Compression;

namespace NLog.Targets
{
    internal class ZipArchiveFileCompressor : IFileCompressor
    {
        public void CompressFile(string fileName, string archiveFileName)
        {
            using (var archive = new FileStream(archiveFileName, FileMode.Create))
            {
                using (var zipArchive = new ZipArchive(archive, ZipArchiveMode.Create))
                {
                    using (var fileToArchive = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var entry = zipArchive.CreateEntry(Path.GetFileName(fileName));
                        using (var entryStream = entry.Open())
                        {
                            fileToArchive.CopyTo(entryStream);
                        }
                    }
                }
            }

        }
    }
}
