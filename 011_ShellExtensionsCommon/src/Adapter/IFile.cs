/*
 * Abstracts reading file attributes, which CopyExtensionService uses to tell directories from
 * files.
 */
using System.IO;

namespace ShellExtensions.Common.Adapter
{
    public interface IFile
    {
       FileAttributes GetAttributes(string path);
    }
}
