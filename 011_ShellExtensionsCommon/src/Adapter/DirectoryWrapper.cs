/*
 * Checks for an existing directory at a path through Directory.Exists.
 */
using System.IO;

namespace ShellExtensions.Common.Adapter
{
    public class DirectoryWrapper : IDirectoryWrapper
    {
        public bool Exist(string path)
        {
            return Directory.Exists(path);
        }
    }   
}
