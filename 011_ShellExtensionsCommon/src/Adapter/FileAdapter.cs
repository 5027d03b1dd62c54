/*
 * Reads a path's file attributes, first throwing PathTooLongException for any path of 260
 * characters or more.
 */
using System.IO;

namespace ShellExtensions.Common.Adapter
{
    public class FileAdapter : IFile
    {
        public FileAttributes GetAttributes(string path)
        {
            if (path.Length >= 260)
            {
                throw new PathTooLongException();
            }
            return File.GetAttributes(path);;
        }
    }
}
