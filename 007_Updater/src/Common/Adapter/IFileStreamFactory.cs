/*
 * Opens a file stream wrapper for a path, using the given FileMode.
 */
using System.IO;

namespace Updater.Common.Adapter
{
    public interface IFileStreamFactory
    {
        IFileStream New(string filePath, FileMode fileMode);
    }
}
