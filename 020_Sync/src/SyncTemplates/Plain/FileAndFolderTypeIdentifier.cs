/*
 * Classifies local members as plain or crypt files and folders, and decides whether a remote
 * member counts as a team folder. The folder, file and member checks look up a member's parent in
 * the sync data store by ParentId and read its crypt flag. GetFolderType also reads the container
 * ini at the member's path and asks the moved-container memory whether a container was moved
 * rather than copied. Without a user key, GetFolderType and GetMemberType report plain types.
 * IsTeamFolder depends on the current user's setting, the member's name and whether its parent is
 * the local root of the main sync.
 */
using Common.DB.Models;
using Common.UserManagement;
using Core.Crypt;
using Core.MultifolderInterfaces;
using Core.Services;
using Core.Sync;
using Sync.Persistence;

namespace Sync.SyncTemplates.Plain
{
    public class FileAndFolderTypeIdentifier : IFileAndFolderTypeIdentifier
    {
        private readonly ISyncDataStore _syncDataStore;
        private readonly IUserCache _userCache;
        private readonly IContainerMovedMemory _containerMovedMemory;
        private readonly ILocalContainerIni _localContainerIni;
        private readonly IUserKeyManager _userKeyManager;
        private readonly ILuidFactory _luidFactory;

        public FileAndFolderTypeIdentifier(ISyncDataStore syncDataStore, IUserCache userCache, ILocalContainerIni localContainerIni, IUserKeyManager userKeyManager,  
                                           IContainerMovedMemory containerMovedMemory, ILuidFactory luidFactory)
        {
            _syncDataStore = syncDataStore;
            _userCache = userCache;
            _containerMovedMemory = containerMovedMemory;
            _luidFactory = luidFactory;
            _localContainerIni = localContainerIni;
            _userKeyManager = userKeyManager;
        }

        public FolderType GetFolderType(LocalMember localMember, string localPath)
        {
            // The missing-key check comes before any store or disk lookup, so even a member
            // flagged crypt is reported as a plain folder.
            if (!_userKeyManager.HasUserKey)
            {
                return FolderType.PlainFolder;
            }

            var isCrypt = localMember.IsCrypt;
            // A member without ParentId has no parent, and a null parent counts as not crypt in
            // the next line.
            var parent = localMember.ParentId.HasValue ? _syncDataStore.FindLocalById(localMember.ParentId.Value) : null;
            var isParentCrypt = parent?.IsCrypt ?? false;
            // A valid ini at the path is only the first of the three conditions for a moved
            // container below.
            var isMovedContainer = _localContainerIni.ContainsValidIni(localPath);

            // A crypt parent takes precedence over the member's own flag and any container ini, so
            // anything inside a crypt folder is reported as CryptFolder.
            if (isParentCrypt)
            {
                return FolderType.CryptFolder;
            }

            // The && chain short-circuits, so the ini's crypt id and luid are read only when a
            // valid ini exists. Example: a folder not flagged crypt whose ini is valid, whose
            // crypt id is known to the moved memory, and whose ini luid equals the real luid, is a
            // CryptContainer. If the luids differ but share their first character, it is a copy
            // and falls through to PlainFolder.
            if (isCrypt || (isMovedContainer && IsMovedContainer(localPath) && !IsCopiedContainer(localPath)))
            {
                return FolderType.CryptContainer;
            }

            return FolderType.PlainFolder;
        }

        /// <summary>
        /// Returns true only when the ini holds a luid, that luid has the same first character as
        /// the luid for the path, and the two strings differ. A missing or whitespace-only ini luid
        /// means not copied.
        /// </summary>
        private bool IsCopiedContainer(string localPath)
        {
            var iniLuid = _localContainerIni.ReadLuid(localPath);
            if (string.IsNullOrWhiteSpace(iniLuid))
            {
                return false;
            }

            var realLuid = _luidFactory.SafeGetLuidByPath(localPath);

            // Only the leading character of each luid is compared. Example: ini "A1" and real "B7"
            // count as a partition change, so the folder is not treated as a copy.
            bool IsPartitionChange()
            {
                return iniLuid[0] != realLuid[0];
            }

            if (IsPartitionChange())
            {
                return false;
            }

            // string.Equals here is an ordinal, case-sensitive comparison.
            return !realLuid.Equals(iniLuid);
        }

        private bool IsMovedContainer(string localPath)
        {
            var cryptId = _localContainerIni.ReadCryptId(localPath);
            // The crypt id read from the ini is the key the moved-container memory is queried
            // with.
            return _containerMovedMemory.IsMovedContainer(cryptId);
        }

        /// <summary>
        /// A file is CryptFile when it is flagged crypt itself or when its direct parent is crypt; the
        /// parent lookup is assumed to return a member.
        /// </summary>
        public FileType GetFileType(LocalMember localMember)
        {
            if (localMember.IsCrypt)
            {
                return FileType.CryptFile;
            }

            if (localMember.ParentId.HasValue)
            {
                // The parent lookup result is dereferenced directly, so a file with a ParentId
                // must have that parent in the store.
                if (_syncDataStore.FindLocalById(localMember.ParentId.Value).IsCrypt)
                {
                    return FileType.CryptFile;
                }
            }

            return FileType.PlainFile;
        }

        /// <summary>
        /// Only a crypt folder needs its parent: it becomes CryptFolder when the parent
        /// is crypt too, and a crypt folder must therefore have a ParentId.
        /// </summary>
        public MemberType GetMemberType(IReadonlyLocalMember localMember)
        {
            if (!_userKeyManager.HasUserKey)
            {
                // Without a user key, only IsFile decides the type, and the crypt flag is ignored.
                return localMember.IsFile ? MemberType.PlainFile : MemberType.PlainFolder;
            }

            if (localMember.IsFile)
            {
                // Unlike GetFileType, a file here is CryptFile only by its own flag, and its
                // parent is not consulted.
                return localMember.IsCrypt ? MemberType.CryptFile : MemberType.PlainFile;
            }

            if (!localMember.IsCrypt)
            {
                return MemberType.PlainFolder;
            }

            // A crypt folder under a non-crypt parent is the top of a crypt tree (CryptContainer).
            // Under a crypt parent it is a CryptFolder.
            return !_syncDataStore.FindLocalById(localMember.ParentId.Value).IsCrypt ? MemberType.CryptContainer : MemberType.CryptFolder;
        }

        public bool IsTeamFolder(ApiMember apiMember)
        {
            if (!_userCache.GetCurrentUser().IsTeamFolderSyncEnabled)
            {
                return false;
            }

            // Special folders are never team folders, even at the root.
            if (IsSpecialFolder(apiMember))
            {
                return false;
            }

            // The parent is found by the remote ParentPid in the local store. An unknown parent
            // yields false.
            var parentLuidMember = _syncDataStore.FindLocalByPid(apiMember.ParentPid);

            if (parentLuidMember == null)
            {
                return false;
            }

            var localRoot = _syncDataStore.GetLocalRoot();
            // True only for direct children of the local root, and only when this store is the
            // main sync.
            return parentLuidMember.Id == localRoot.Id && _syncDataStore.IsMainSync;
        }

        private static bool IsSpecialFolder(IReadonlyApiMember apiMember)
        {
            // The comparison is exact and case-sensitive, so "Users" would not match.
            return apiMember.Name == "users" || apiMember.Name == ".appdata";
        }
    }
}
