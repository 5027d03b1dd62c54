/*
 * Picks the strategy object for each sync operation by classifying the member and resolving the
 * matching class from the IoC container. The switch-based methods use the member, folder or file
 * type from IFileAndFolderTypeIdentifier and throw ArgumentOutOfRangeException for any value they
 * do not list. The other methods test the member in a fixed order, so the first test that passes
 * decides the result. The two update-local-member methods also copy the given path into a
 * container strategy before returning it.
 */
using System;
using Autofac;
using Common.DB.Models;
using Common.IoC;
using Core.Extensions;
using Core.Utils;
using Sync.Crypt;
using Sync.SyncTemplates.Crypt;
using Sync.SyncTemplates.Plain;

namespace Sync.SyncTemplates
{
    public class SyncStrategyFactory : ISyncStrategyFactory
    {
        /// <summary>
        /// Classifies members into the plain, crypt and container kinds used by the switch
        /// statements, and tells whether a member is a team folder.
        /// </summary>
        readonly IFileAndFolderTypeIdentifier _fileAndFolderTypeIdentifier;

        public SyncStrategyFactory(IFileAndFolderTypeIdentifier fileAndFolderTypeIdentifier)
        {
            _fileAndFolderTypeIdentifier = fileAndFolderTypeIdentifier;
        }

        public IPersistMemberStrategy GetPersistMemberStrategy(ApiMember apiMember)
        {
            // The container test comes before the crypt folder test, so a member that passes both
            // is persisted as a container.
            if (apiMember.IsContainer())
            {
                return IoCContainer.Resolve<PersistContainer>();
            }

            if (apiMember.IsCryptFolder())
            {
                return IoCContainer.Resolve<PersistCryptFolder>();
            }

            // Every member that is neither a container nor a crypt folder is persisted with the
            // plain strategy.
            return IoCContainer.Resolve<PersistPlainMember>();
        }

        public ICreateFolderRemotelyStrategy GetCreateFolderRemotelyStrategy(LocalMember localMember, string localPath)
        {
            // The folder type comes from both the local record and its path; a type outside these
            // three cases throws.
            switch (_fileAndFolderTypeIdentifier.GetFolderType(localMember, localPath))
            {
                case Core.Sync.FolderType.CryptContainer:
                    return IoCContainer.Container.Resolve<CreateCryptContainerRemotely>();

                case Core.Sync.FolderType.CryptFolder:
                    return IoCContainer.Container.Resolve<CreateCryptFolderRemotely>();

                case Core.Sync.FolderType.PlainFolder:
                    return IoCContainer.Container.Resolve<CreatePlainFolderRemotely>();

                default:
                    // The exception names localMember, although the value tested is the type
                    // derived from it and the path.
                    throw new ArgumentOutOfRangeException(nameof(localMember), "Member Type not recognized");
            }
        }

        public IRenameMoveRemotelyStrategy GetRenameMoveRemotelyStrategy(LocalMember localMember)
        {
            // Each of the five member types maps to its own strategy for renaming or moving on the
            // remote side.
            switch (_fileAndFolderTypeIdentifier.GetMemberType(localMember))
            {
                case Core.Sync.MemberType.CryptContainer:
                    return IoCContainer.Resolve<RenameMoveCryptContainerRemotelyStrategy>();

                case Core.Sync.MemberType.CryptFolder:
                    return IoCContainer.Resolve<RenameMoveCryptFolderRemotelyStrategy>();

                case Core.Sync.MemberType.PlainFolder:
                    return IoCContainer.Resolve<RenameMovePlainFolderRemotelyStrategy>();

                case Core.Sync.MemberType.PlainFile:
                    return IoCContainer.Resolve<RenameMovePlainFileRemotelyStrategy>();

                case Core.Sync.MemberType.CryptFile:
                    return IoCContainer.Resolve<RenameMoveCryptFileRemotelyStrategy>();

                default:
                    throw new ArgumentOutOfRangeException(nameof(localMember), "Member Type not recognized");
            }
        }

        public IRenameMoveLocalMemberStrategy GetRenameMoveLocalMemberStrategy(LocalMember localMember)
        {
            // Same five-way split as GetRenameMoveRemotelyStrategy, resolving the local-member
            // variants instead.
            switch (_fileAndFolderTypeIdentifier.GetMemberType(localMember))
            {
                case Core.Sync.MemberType.PlainFile:
                    return IoCContainer.Container.Resolve<RenameMovePlainFileLocalMemberStrategy>();

                case Core.Sync.MemberType.PlainFolder:
                    return IoCContainer.Container.Resolve<RenameMovePlainFolderLocalMemberStrategy>();

                case Core.Sync.MemberType.CryptFile:
                    return IoCContainer.Container.Resolve<RenameMoveCryptFileLocalMemberStrategy>();

                case Core.Sync.MemberType.CryptFolder:
                    return IoCContainer.Container.Resolve<RenameMoveCryptFolderLocalMemberStrategy>();

                case Core.Sync.MemberType.CryptContainer:
                    return IoCContainer.Container.Resolve<RenameMoveCryptContainerLocalMemberStrategy>();

                default:
                    throw new ArgumentOutOfRangeException(nameof(localMember), "Member Type not recognized");
            }
        }

        public ICreateFileRemotelyTemplate GetCreateFileRemotelyTemplate(LocalMember localMember)
        {
            // Only plain and crypt files are accepted; the plain case resolves
            // CreatePlainFileRemotely.
            switch (_fileAndFolderTypeIdentifier.GetFileType(localMember))
            {
                case Core.Sync.FileType.PlainFile:
                    return IoCContainer.Container.Resolve<CreatePlainFileRemotely>();

                case Core.Sync.FileType.CryptFile:
                    return IoCContainer.Container.Resolve<CreateCryptFileRemotely>();

                default:
                    throw new ArgumentOutOfRangeException(nameof(localMember), "Folder Type not recognized");
            }
        }

        public IDeleteRemotelyStrategy GetDeleteRemotelyStrategy(ApiMember apiMember)
        {
            // Team folders are tested first, so they get their own strategy even though they are
            // folders; any other folder takes the shared folder strategy, and only non-folders
            // reach the crypt and plain split.
            if (_fileAndFolderTypeIdentifier.IsTeamFolder(apiMember))
            {
                return IoCContainer.Resolve<DeleteTeamFolderRemotelyStrategy>();
            }

            if (apiMember.IsFolder)
            {
                return IoCContainer.Container.Resolve<DeleteFolderRemotelyStrategy>();
            }

            if (apiMember.IsCryptMember())
            {
                return IoCContainer.Container.Resolve<DeleteCryptFileRemotelyStrategy>();
            }

            // Reached only when the member is not a team folder, not a folder and not a crypt
            // member.
            return IoCContainer.Container.Resolve<DeletePlainFileRemotelyStrategy>();
        }

        public IDeleteLocallyStrategy GetDeleteLocallyStrategy(LocalMember localMember)
        {
            // The folder test comes before IsCrypt, so a crypt folder is deleted with the folder
            // strategy and only files reach the crypt and plain split.
            if (localMember.IsFolder)
            {
                return IoCContainer.Resolve<DeleteFolderLocallyStrategy>();
            }

            if (localMember.IsCrypt)
            {
                return IoCContainer.Resolve<DeleteCryptFileLocallyStrategy>();
            }

            return IoCContainer.Resolve<DeletePlainFileLocallyStrategy>();
        }

        public ICreateFileLocally GetCreateFileLocally(ApiMember apiMember)
        {
            // Only IsCryptFile selects the crypt variant; any other member gets
            // DefaultCreateFileLocally, which downloads the file and checks its content hash.
            if (apiMember.IsCryptFile())
            {
                return IoCContainer.Container.Resolve<CreateCryptFileLocally>();
            }

            return IoCContainer.Container.Resolve<DefaultCreateFileLocally>();
        }

        public IUpdateFileRemotelyStrategy GetUpdateFileRemotelyStrategy(LocalMember localMember)
        {
            // Like the two remote-to-local modify lookups below, this one decides only by the
            // IsCrypt flag of the local record.
            if (localMember.IsCrypt)
            {
                return IoCContainer.Container.Resolve<UpdateCryptFileRemotelyStrategy>();
            }

            return IoCContainer.Container.Resolve<UpdatePlainFileRemotelyStrategy>();
        }

        public IR2LModifyR2LInterruptedCreateFileStrategy GetR2LModifyR2LInterruptedCreateFileStrategy(LocalMember localMember)
        {
            if (localMember.IsCrypt)
            {
                return IoCContainer.Container.Resolve<R2LModifyR2LInterruptedCreateCryptFileStrategy>();
            }

            return IoCContainer.Container.Resolve<R2LModifyR2LInterruptedCreatePlainFileStrategy>();
        }

        public IR2LModifyFileStrategy GetR2LModifyFileStrategy(LocalMember localMember)
        {
            if (localMember.IsCrypt)
            {
                return IoCContainer.Container.Resolve<R2LModifyCryptFileStrategy>();
            }

            return IoCContainer.Resolve<R2LModifyPlainFileStrategy>();
        }

        public IUpdateLocalMemberStrategy GetUpdateLocalMemberStrategy(LocalMember localMember, string path)
        {
            // Plain files and plain folders share one strategy; path is used only in the container
            // case.
            switch (_fileAndFolderTypeIdentifier.GetMemberType(localMember))
            {
                case Core.Sync.MemberType.PlainFile:
                case Core.Sync.MemberType.PlainFolder:
                    return IoCContainer.Container.Resolve<UpdatePlainLocalMemberStrategy>();

                case Core.Sync.MemberType.CryptFile:
                    return IoCContainer.Container.Resolve<UpdateCryptFileLocalMemberStrategy>();

                case Core.Sync.MemberType.CryptFolder:
                    return IoCContainer.Container.Resolve<UpdateCryptFolderLocalMemberStrategy>();

                case Core.Sync.MemberType.CryptContainer:
                    var containerStrategy = IoCContainer.Container.Resolve<UpdateCryptContainerLocalMemberStrategy>();
                    // The container strategy is given its container path on the resolved instance
                    // before it is returned; no other case uses path.
                    containerStrategy.ContainerPath = path;
                    return containerStrategy;

                default:
                    throw new ArgumentOutOfRangeException(nameof(localMember), "Member Type not recognized");
            }
        }

        public IMasterUpdateLocalMemberStrategy GetMasterUpdateLocalMemberStrategy(LocalMember localMember, string path)
        {
            // Mirrors GetUpdateLocalMemberStrategy case for case, resolving the master variants.
            switch (_fileAndFolderTypeIdentifier.GetMemberType(localMember))
            {
                case Core.Sync.MemberType.PlainFile:
                case Core.Sync.MemberType.PlainFolder:
                    return IoCContainer.Container.Resolve<MasterUpdatePlainLocalMemberStrategy>();

                case Core.Sync.MemberType.CryptFile:
                    return IoCContainer.Container.Resolve<MasterUpdateCryptFileLocalMemberStrategy>();

                case Core.Sync.MemberType.CryptFolder:
                    return IoCContainer.Container.Resolve<MasterUpdateCryptFolderLocalMemberStrategy>();

                case Core.Sync.MemberType.CryptContainer:
                    var containerStrategy = IoCContainer.Container.Resolve<MasterUpdateCryptContainerLocalMemberStrategy>();
                    // Same path hand-off as in GetUpdateLocalMemberStrategy.
                    containerStrategy.ContainerPath = path;
                    return containerStrategy;

                default:
                    throw new ArgumentOutOfRangeException(nameof(localMember), "Member Type not recognized");
            }
        }

        public ISyncMetadataStrategy GetSyncMetadataStrategy(ApiMember apiMember)
        {
            // Any member that IsCryptMember accepts gets the crypt metadata strategy;
            // LocalFolderCreator calls this for folders and containers created from remote.
            if (apiMember.IsCryptMember())
            {
                return IoCContainer.Container.Resolve<SyncCryptMetadataStrategy>();
            }

            return IoCContainer.Container.Resolve<SyncPlainMetadataStrategy>();
        }

        public IHandlePidRebuildStrategy GetHandlePidRebuildStrategy(ApiMember apiMember)
        {
            // Same crypt or plain split as the metadata lookup, decided by IsCryptMember.
            if (apiMember.IsCryptMember())
            {
                return IoCContainer.Container.Resolve<HandleCryptPidRebuildStrategy>();
            }

            return IoCContainer.Container.Resolve<HandlePlainPidRebuildStrategy>();
        }
    }
}
