/*
 * Abstracts the directory-existence check that ContextMenuEntry uses to label share entries.
 */
namespace ShellExtensions.Common.Adapter
{
    public interface IDirectoryWrapper
    {
        bool Exist(string path);
    }
}
