/*
 * Builds FileSystemEntry objects for local members. A child's path is its parent's path combined
 * with its name, and an entry with no parent gets the sync folder path as its root. The parent's
 * Luid is copied in as ParentLuid. It also picks the name to use on the API and tests whether an
 * encrypted name is known.
 */
using System.IO;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Core.Models;

namespace Core.Utils
{
    public static class ReadonlyLocalMemberExtensions
    {
        public static FileSystemEntry ConvertToFileSystemEntry(this IReadonlyLocalMember localMember, string syncFolderPath, FileSystemEntry parent = null)
        {
            return new FileSystemEntry(localMember)
            {
                Path = GetFileSystemEntryPath(localMember, syncFolderPath, parent),
                ParentLuid = GetParentLuid(parent),
            };
        }

        private static string GetParentLuid(FileSystemEntry parent)
        {
            return parent?.Luid;
        }

        /// <summary>
        /// A blank sync folder gives a null path even for child entries. Otherwise a parent means a
        /// child path, and no parent means the member is treated as the root.
        /// </summary>
        private static string GetFileSystemEntryPath(IReadonlyLocalMember localMember, string syncFolderPath, FileSystemEntry parent)
        {
            if (string.IsNullOrWhiteSpace(syncFolderPath))
            {
                return null;
            }

            if (parent != null)
            {
                return GetChildPath(localMember, parent);
            }

            return GetRootFolderPath(syncFolderPath);
        }

        /// <summary>
        /// A member with a null Luid gets an empty path. The plain Name is combined with the parent
        /// path, not the encrypted name.
        /// </summary>
        private static string GetChildPath(IReadonlyLocalMember localMember, FileSystemEntry parent)
        {
            if (localMember.Luid == null)
            {
                return string.Empty;
            }

            return Path.Combine(parent.Path, localMember.Name);
        }

        /// <summary>
        /// A bare drive such as "C:" gets a separator appended, so it names the drive root rather
        /// than a drive-relative path.
        /// </summary>
        private static string GetRootFolderPath(string rootPath)
        {
            return rootPath.EndsWith(":") ? rootPath + Path.DirectorySeparatorChar : rootPath;
        }

        public static string ApiName(this IReadonlyLocalMember localMember) => !localMember.IsCrypt ? localMember.Name : localMember.EncryptedName;

        /// <summary>
        /// True for every member that is not encrypted, and for an encrypted member only once its
        /// EncryptedName is set.
        /// </summary>
        public static bool IsFullyEncrypted(this IReadonlyLocalMember localMember) => !localMember.IsCrypt || !string.IsNullOrEmpty(localMember.EncryptedName);
    }
}
