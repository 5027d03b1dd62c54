/*
 * Treats a directory as a symlink whenever its underlying info reports any link target.
 */
using Common.Adapter;

namespace Core.Extensions;

public static class DirectoryInfoExtensions
{
    public static bool IsSymlink(this IDirectoryInfo directoryInfo)
    {
        return directoryInfo.Original.LinkTarget is not null;
    }
}
