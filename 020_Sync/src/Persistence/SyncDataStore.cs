/*
 * Keeps the sync's member graph and turns most reads and writes on it into small query or command
 * objects. Each public method builds one such object from its arguments, sometimes adding services
 * resolved from the IoC container or the sync folder's root path, and hands it to ExecuteQuery or
 * ExecuteCommand. Queries run directly against the in-memory graph. Commands run in a unit of work
 * built around that same graph: the transaction is started, rolled back and rethrown on any
 * exception, and saved otherwise. Both paths hold the shared database locker, so within this class
 * a command, query, reload or clear waits for any other one to finish. Initialize must run first
 * to create the graph; ReloadMemberGraph then clears it and fills it again from a SyncRunRootData.
 */
using AutoMapper;
using Core;
using Core.Crypt;
using Core.DB;
using Core.Logging;
using Core.Models;
using Core.Services;
using Core.Sync;
using Common.DB;
using Common.DB.Models;
using Common.Extensions;
using Common.IoC;
using Common.UserManagement;
using Sync.Persistence.DataTransferObjects;
using Sync.Persistence.Exceptions;
using Sync.SyncEngine;
using Sync.SyncTemplates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace Sync.Persistence
{
    public class SyncDataStore : ISyncDataStore
    {
        /// <summary>
        /// The store builds its member graph, the unit of work for each command, the graph
        /// initializer and the local member repository only through this factory.
        /// </summary>
        private readonly ISyncDataStoreUtilityFactory _syncDataStoreUtilityFactory;
        /// <summary>
        /// Its Locker is the monitor held by every query, command, reload and clear here; any other
        /// code that locks the same object waits on these calls too.
        /// </summary>
        private readonly ISyncDbLockerService _syncDbLockerService;
        /// <summary>
        /// Guards only the graph's initialised state (clear, reload, flag). A reload or clear also
        /// holds the database locker, taken before this lock, so it waits for a running command or
        /// query, and a command or query waits for it.
        /// </summary>
        private readonly object _reloadLock = new();

        /// <summary>
        /// True only between a finished InitializeMemberGraph and the next UninitializeMemberGraph,
        /// and read and written under _reloadLock; if the initializer throws, it stays false.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Created by Initialize and afterwards only cleared and refilled by reloads, so every unit
        /// of work and query receives this same instance; it is null until Initialize runs.
        /// </summary>
        private IMemberGraph _memberGraph;
        /// <summary>
        /// Used only to take a memory snapshot after a reload.
        /// </summary>
        private readonly IMemoryLogger _memoryLogger;

        /// <summary>
        /// Only stores the dependencies; the graph does not exist until Initialize is called.
        /// </summary>
        public SyncDataStore(ISyncDataStoreUtilityFactory syncDataStoreUtilityFactory, ISyncDbLockerService syncDbLockerService, ISyncFolder syncFolder, IMemoryLogger memoryLogger)
        {
            _syncDataStoreUtilityFactory = syncDataStoreUtilityFactory;
            _syncDbLockerService = syncDbLockerService;
            SyncFolder = syncFolder;
            _memoryLogger = memoryLogger;
        }

        /// <summary>
        /// Set from rootData.ApiRootPath at the start of each graph initialization, before the
        /// initializer runs, so it holds the new path even if that initialization throws.
        /// </summary>
        public string CurrentApiSyncRootPath { get; set; }
      
        public ISyncFolder SyncFolder { get; }

        /// <summary>
        /// Always true for this store.
        /// </summary>
        public bool IsMainSync => true;

        /// <summary>
        /// Must run before any member that uses the graph; it takes no lock and leaves
        /// _isInitialized unchanged.
        /// </summary>
        public void Initialize()
        {
            _memberGraph = _syncDataStoreUtilityFactory.CreateMemberGraph();
        }

        /// <summary>
        /// Clears and refills the graph as one step under both locks, so no query or command sees
        /// it half loaded.
        /// </summary>
        public void ReloadMemberGraph(SyncRunRootData rootData)
        {
            // The locker comes first and _reloadLock second, the same order as in
            // UninitializeMemberGraph; new code that needs both must keep this order, or two
            // threads each holding one lock can deadlock. The nested UninitializeMemberGraph call
            // takes both locks again, which works because C# monitors are re-entrant on the same
            // thread.
            lock (_syncDbLockerService.Locker)
            lock (_reloadLock)
            {
                // Clearing first means the initializer always starts from an emptied graph;
                // IsInitialized waits on _reloadLock meanwhile and so sees only the final state.
                UninitializeMemberGraph();
                InitializeMemberGraph(rootData);
            }

            // Runs after both locks are released, so it does not lengthen the wait of other
            // queries and commands; it is skipped if clearing or loading threw.
            _memoryLogger.TakeSnapshot(MemoryMeasurePoint.ReloadMemberGraph);
        }

        /// <summary>
        /// Holding the locker makes this wait for a running command or query before it empties the
        /// graph they use.
        /// </summary>
        public void UninitializeMemberGraph()
        {
            lock (_syncDbLockerService.Locker)
            lock (_reloadLock)
            {
                // The flag is cleared before Clear, so the store reports itself uninitialized even
                // if Clear throws.
                _isInitialized = false;
                _memberGraph.Clear();
            }
        }

        /// <summary>
        /// Takes only _reloadLock, so it does not wait for ordinary queries or commands, only for a
        /// reload or clear in progress.
        /// </summary>
        public bool IsInitialized()
        {
            lock (_reloadLock)
            {
                return _isInitialized;
            }
        }

        /// <summary>
        /// Each query method below builds one query object from its arguments and returns what
        /// ExecuteQuery returns; the query runs while the locker is held.
        /// </summary>
        public IReadonlyLocalMember GetLocalRoot()
        {
            return ExecuteQuery(new GetLocalRootQuery());
        }

        public CloudMember GetCloudRoot()
        {
            return ExecuteQuery(new GetCloudRootQuery());
        }

        public IEnumerable<IReadonlyLocalMember> GetLocalMembersToSync()
        {
            return ExecuteQuery(new GetLocalMembersToSyncQuery());
        }

        public bool ContainsByLocalId(long localMemberId)
        {
            return ExecuteQuery(new ContainsByLocalIdQuery { LocalMemberId = localMemberId });
        }

        public bool ContainsContainer(string luid)
        {
            return ExecuteQuery(new ContainsContainerQuery { Luid = luid });
        }

        public LocalMember FindLocalById(long localMemberId)
        {
            return ExecuteQuery(new FindLocalByIdQuery { LocalMemberId = localMemberId });
        }

        public LocalMember FindLocalByLuid(string luid)
        {
            return ExecuteQuery(new FindLocalByLuidQuery { Luid = luid });
        }

        /// <summary>
        /// RootPath is read from SyncFolder at each call rather than stored; GetEntryByPath and
        /// IsCryptPath pass the root the same way.
        /// </summary>
        public LocalMemberWithRootPath FindLocalMemberWithRootInfo(string luid)
        {
            return ExecuteQuery(new FindLocalMemberWithRootInfoQuery
            {
                Luid = luid,
                RootPath = SyncFolder.SyncFolderPath
            });
        }

        public LocalMember FindLocalByPid(string pid)
        {
            return ExecuteQuery(new FindLocalByPidQuery { Pid = pid });
        }

        public CloudMember FindCloudById(long id)
        {
            return ExecuteQuery(new FindCloudByIdQuery { Id = id });
        }

        public CloudMember FindCloudByPid(string pid)
        {
            return ExecuteQuery(new FindCloudByPidQuery { Pid = pid });
        }

        /// <summary>
        /// Each command method below builds one command and hands it to ExecuteCommand, so every
        /// write gets its own unit of work and transaction. Services such as IMapper are resolved
        /// from the IoC container while the command is built, before the locker is taken.
        /// </summary>
        public void InsertAsRoot(string luid, ApiMember apiMember)
        {
            var command = new InsertAsNewRootMemberCommand(IoCContainer.Resolve<IMapper>()) { Luid = luid, ApiMember = apiMember };

            ExecuteCommand(command);
        }

        /// <summary>
        /// The two UpdateAll overloads differ only by element type: a LocalMember list goes to
        /// UpdateAllCommand, a CloudMember list to UpdateAllCloudMemberCommand; the list is passed
        /// as is, not copied.
        /// </summary>
        public void UpdateAll(List<LocalMember> localMembers)
        {
            var command = new UpdateAllCommand { LocalMembers = localMembers };

            ExecuteCommand(command);
        }

        public void UpdateAll(List<CloudMember> cloudMembers)
        {
            var command = new UpdateAllCloudMemberCommand { CloudMembers = cloudMembers };

            ExecuteCommand(command);
        }

        public void Update(LocalMember localMember)
        {
            var command = new UpdateCommand {LocalMember = localMember};

            ExecuteCommand(command);
        }

        public void Update(CloudMember cloudMember)
        {
            var command = new UpdateCloudCommand {CloudMember = cloudMember};

            ExecuteCommand(command);
        }

        /// <summary>
        /// Shares its name with the single-member updates but uses a separate command: the member
        /// goes to UpdateCryptCommand together with the key and overflow members.
        /// </summary>
        public void Update(LocalMember localMember, LocalMember key, LocalMember overflow)
        {
            var command = new UpdateCryptCommand { LocalMember = localMember, Key = key, Overflow = overflow };

            ExecuteCommand(command);
        }

        public void DeleteAllLocalAndCloudMembers()
        {
            ExecuteCommand(new DeleteAllLocalAndCloudMembersCommand());
        }

        /// <summary>
        /// This and DeleteCloudMemberChildrenRecursively take the same LocalMember folder argument
        /// but go to separate commands.
        /// </summary>
        public void DeleteChildrenRecursively(LocalMember localFolder)
        {
            var command = new DeleteChildrenRecursivelyCommand
            {
                LocalFolder = localFolder
            };

            ExecuteCommand(command);
        }

        public void DeleteCloudMemberChildrenRecursively(LocalMember localFolder)
        {
            var command = new DeleteCloudMemberChildrenRecursivelyCommand
            {
                LocalFolder = localFolder
            };

            ExecuteCommand(command);
        }

        public List<IReadonlyLocalMember> GetUnreadableAndUnwritableLocalNodes()
        {
            return ExecuteQuery(new GetUnreadableAndUnwritableLocalNodesQuery());
        }

        public List<LocalMember> GetModifiedTreeBranches()
        {
            return ExecuteQuery(new GetModifiedTreeBranchesQuery());
        }

        /// <summary>
        /// ToList copies the query result into a new list after ExecuteQuery has returned, so the
        /// caller gets its own list object.
        /// </summary>
        public List<IReadonlyLocalMember> GetLocalChildrenById(long id)
        {
            var result = ExecuteQuery(new GetLocalChildrenById
            {
                LocalMemberId = id
            });

            return result.ToList();
        }

        public void DeleteCryptFileLocalAndCloud(IReadonlyLocalMember localMember)
        {
            var command = new DeleteCryptFileCommand
            {
                EncryptedFileMember = localMember
            };

            ExecuteCommand(command);
        }

        public IReadonlyLocalMember GetParentOf(IReadonlyLocalMember localMember)
        {
            var query = new GetParentOfQuery(localMember);

            return ExecuteQuery(query);
        }

        public void ResetAllLuids()
        {
            ExecuteCommand(new ResetAllLuidsCommand());
        }

        public void UpdateLuidsFromIds(Dictionary<long, string> idToNewLuid)
        {
            ExecuteCommand(new UpdateLuidsFromIdsCommand { IdsToLuids = idToNewLuid });
        }

        public List<IReadonlyLocalMember>
            GetByParentIdAndCaseInsensitiveName(long parentId, string localName)
        {
            var query = new GetByParentIdAndCaseInsensitiveNameQuery
            {
                ParentId = parentId,
                LocalName = localName
            };

            return ExecuteQuery(query);
        }

        public IReadonlyLocalMember GetByParentIdAndName(long parentId, string localName)
        {
            var query = new GetByParentIdAndNameQuery
            {
                ParentId = parentId,
                LocalName = localName
            };

            return ExecuteQuery(query);
        }

        public IList<IReadonlyLocalMember> GetCollectionByParentIdAndName(long parentId, string localName)
        {
            var query = new GetCollectionByParentIdAndNameQuery
            {
                ParentId = parentId,
                LocalName = localName
            };

            var result = ExecuteQuery(query);

            return result;
        }

        /// <summary>
        /// Builds the same GetByParentIdAndNameQuery as GetByParentIdAndName, using parent.Id, so
        /// both give the same result for the same parent and name; parent must not be null.
        /// </summary>
        public IReadonlyLocalMember GetByParentAndName(IReadonlyLocalMember parent, string localName)
        {
            var query = new GetByParentIdAndNameQuery
            {
                ParentId = parent.Id,
                LocalName = localName
            };

            return ExecuteQuery(query);
        }

        public List<IReadonlyLocalMember> GetFilesWithoutPid()
        {
            var query = new GetFilesWithoutPidQuery();

            return ExecuteQuery(query);
        }

        public void DeleteLocalByIdsAndCloudByPids(List<long> localIds, List<string> cloudPids)
        {
            ExecuteCommand(new DeleteLocalByIdsAndCloudByPidsCommand
            {
                LocalIds = localIds,
                CloudPids = cloudPids,
            });
        }

        /// <summary>
        /// Only localMember.Id reaches the command, here and in R2LDeletePlainFile; other fields of
        /// the passed object are not used.
        /// </summary>
        public void R2LDeleteCryptFile(LocalMember localMember)
        {
            ExecuteCommand(new R2LDeleteCryptFileCommand { LocalMemberId = localMember.Id });
        }

        public void R2LDeletePlainFile(LocalMember localMember)
        {
            ExecuteCommand(new R2LDeletePlainFileCommand { LocalMemberId = localMember.Id });
        }

        public void L2RCreatePlainElement(LocalMember localMember, CloudMember cloudMember)
        {
            ExecuteCommand(new L2RCreatePlainElementCommand { LocalMember = localMember, CloudMember = cloudMember });
        }


        /// <summary>
        /// The crypt file and crypt folder creations take key and overflow metadata, while
        /// L2RCreateCryptContainer takes only key metadata; each value is passed unchanged to its
        /// command.
        /// </summary>
        public void L2RCreateCryptFile(LocalMember localMember, CloudMember cloudMember, KeyFileMetadata keyMetadata,
            OverflowFileMetadata overflowMetadata)
        {
            ExecuteCommand(new L2RCreateCryptFileCommand
            {
                LocalMember = localMember, CloudMember = cloudMember, KeyMetadata = keyMetadata,
                OverflowMetadata = overflowMetadata,
            });
        }

        public void L2RCreateCryptContainer(LocalMember localMember, CloudMember cloudMember,
            KeyFileMetadata keyMetadata)
        {
            ExecuteCommand(new L2RCreateCryptContainerCommand
            {
                LocalMember = localMember, CloudMember = cloudMember, KeyMetadata = keyMetadata
            });
        }

        public void L2RCreateCryptFolder(LocalMember localMember, CloudMember cloudMember, KeyFileMetadata keyMetadata,
            OverflowFileMetadata overflowMetadata)
        {
            ExecuteCommand(new L2RCreateCryptFolderCommand
            {
                LocalMember = localMember, CloudMember = cloudMember, KeyMetadata = keyMetadata,
                OverflowMetadata = overflowMetadata,
            });
        }

        public void R2LUpdateCryptMemberAfterPidRebuild(LocalMember localMember, CloudMember cloudMember,
            KeyFileMetadata keyMetadata, OverflowFileMetadata overflowMetadata)
        {
            ExecuteCommand(new R2LUpdateCryptMemberAfterPidRebuildCommand
            {
                LocalMember = localMember, CloudMember = cloudMember, KeyMetadata = keyMetadata,
                OverflowMetadata = overflowMetadata,
            });
        }

        public void R2LUpdatePlainMemberAfterPidRebuild(LocalMember localMember, CloudMember cloudMember)
        {
            ExecuteCommand(new R2LUpdatePlainMemberAfterPidRebuildCommand
            {
                LocalMember = localMember, CloudMember = cloudMember,
            });
        }

        public void DeleteAllCryptMemberAndInvalidateParentChashes()
        {
            ExecuteCommand(new DeleteAllCryptMemberAndInvalidateParentChashesCommand());
        }

        /// <summary>
        /// pidsToNotDelete becomes a HashSet, which drops duplicates: a list of "a", "a", "b"
        /// yields a set of two pids. A null list makes ToHashSet throw ArgumentNullException before
        /// the locker is taken, so nothing is changed.
        /// </summary>
        public void PrepareForPidRebuild(string newApiRootPid, bool isMultifolder, string newParentPid,
            List<string> pidsToNotDelete)
        {
            ExecuteCommand(new PrepareForPidRebuildCommand
            {
                NewApiRootPid = newApiRootPid,
                IsMultiFolder = isMultifolder,
                NewParentPid = newParentPid,
                PidsToNotDelete = pidsToNotDelete.ToHashSet()
            });
        }


        public void DeletePlainLocalAndCloud(LocalMember localMember)
        {
            ExecuteCommand(new DeletePlainCommand { LocalMember = localMember });
        }

        /// <summary>
        /// Both ids are nullable and passed through as given.
        /// </summary>
        public void CleanupCryptMetadata(long? keyId, long? overflowId)
        {
            ExecuteCommand(new CleanupCryptMetadataCommand { KeyId = keyId, OverflowId = overflowId });
        }

        /// <summary>
        /// Unlike R2LRenameMovePlainFile, the folder variant also gets an IMemberHashesInvalidator.
        /// </summary>
        public void R2LRenameMovePlainFolder(MetadataForR2LMove metadataForR2LMove)
        {
            var command = new R2LRenameMovePlainFolderCommand
            {
                MetadataChangeset = metadataForR2LMove, MemberHashesInvalidator =
                    IoCContainer.Resolve<IMemberHashesInvalidator>(),
            };
            ExecuteCommand(command);
        }

        public void R2LRenameMovePlainFile(MetadataForR2LMove metadataForR2LMove)
        {
            var command = new R2LRenameMovePlainFileCommand
            {
                MetadataChangeset = metadataForR2LMove,
            };

            ExecuteCommand(command);
        }

        /// <summary>
        /// Plain file and plain folder creation take the same metadata type and the same two
        /// services; only the command class differs.
        /// </summary>
        public void R2LCreatePlainFile(MetadataForR2LCreate metadataForR2LCreate)
        {
            var command = new R2LCreatePlainFileCommand()
            {
                Metadata = metadataForR2LCreate, MemberHashesInvalidator = IoCContainer.Resolve<IMemberHashesInvalidator>(), Mapper = IoCContainer.Resolve<IMapper>()
            };

            ExecuteCommand(command);
        }

        public void R2LCreatePlainFolder(MetadataForR2LCreate metadataForR2LCreate)
        {
            var command = new R2LCreatePlainFolderCommand()
            {
                Metadata = metadataForR2LCreate, MemberHashesInvalidator = IoCContainer.Resolve<IMemberHashesInvalidator>(), Mapper = IoCContainer.Resolve<IMapper>()
            };

            ExecuteCommand(command);
        }

        /// <summary>
        /// Unpacks MetadataForUpdateCryptMember into the command's separate properties; the folder
        /// variant does the same, while the container variant copies only the local member, cloud
        /// member and key file metadata, leaving overflow metadata out.
        /// </summary>
        public void L2RRenameMoveCryptFile(MetadataForUpdateCryptMember metadataForUpdateCrypt)
        {
            var command = new L2RRenameMoveCryptFileCommand
            {
                CryptFileLocalMember = metadataForUpdateCrypt.UpdatedLocalMember,
                CryptFileCloudMember = metadataForUpdateCrypt.UpdatedCloudMember,
                KeyFileMetaData = metadataForUpdateCrypt.UpdatedKeyFileMetadata,
                OverflowFileMetadata = metadataForUpdateCrypt.UpdatedOverflowMetadata,
            };

            ExecuteCommand(command);
        }

        /// <summary>
        /// newKeyFileBytes is handed to the command as the same array, not a copy.
        /// </summary>
        public void RenameCryptContainerToConflict(long containerId, string newRandomContainerName, string newPlainName,
            byte[] newKeyFileBytes)
        {
            var command = new RenameCryptContainerToConflictCommand
            {
                ContainerId = containerId, NewRandomContainerName = newRandomContainerName, NewPlainName = newPlainName,
                NewKeyFileBytes = newKeyFileBytes, MemberHashesInvalidator = IoCContainer.Resolve<IMemberHashesInvalidator>()
            };

            ExecuteCommand(command);
        }

        public void RenameCryptFileOrFolderToConflict(MetadataForRenameCryptMemberToConflict metadata)
        {
            var command = new RenameCryptFileOrFolderToConflictCommand { Metadata = metadata, MemberHashesInvalidator = IoCContainer.Resolve<IMemberHashesInvalidator>() };

            ExecuteCommand(command);
        }

        public void L2RRenameMoveCryptFolder(MetadataForUpdateCryptMember metadataForUpdateCrypt)
        {
            var command = new L2RRenameMoveCryptFolderCommand
            {
                CryptFolderLocalMember = metadataForUpdateCrypt.UpdatedLocalMember,
                CryptFolderCloudMember = metadataForUpdateCrypt.UpdatedCloudMember,
                KeyFileMetaData = metadataForUpdateCrypt.UpdatedKeyFileMetadata,
                OverflowFileMetadata = metadataForUpdateCrypt.UpdatedOverflowMetadata,
            };

            ExecuteCommand(command);
        }

        public void L2RRenameMoveCryptContainer(MetadataForUpdateCryptMember metadataForUpdateCrypt)
        {
            var command = new L2RRenameMoveCryptContainerCommand
            {
                LocalContainer = metadataForUpdateCrypt.UpdatedLocalMember,
                CloudContainer = metadataForUpdateCrypt.UpdatedCloudMember,
                KeyFileMetaData = metadataForUpdateCrypt.UpdatedKeyFileMetadata,
            };

            ExecuteCommand(command);
        }

        public List<IReadonlyLocalMember> GetCryptContainers()
        {
            return ExecuteQuery(new GetCryptContainersQuery());
        }

        /// <summary>
        /// A new CryptMemberAnalyzer is created for each call rather than shared between calls.
        /// </summary>
        public IEnumerable<IReadonlyLocalMember> GetAllCryptEntries()
        {
            var query = new GetAllCryptEntriesQuery
            {
                CryptMemberAnalyzer = new CryptMemberAnalyzer(),
            };

            return ExecuteQuery(query);
        }

        public Dictionary<string, LocalMember> GetSynced()
        {
            return ExecuteQuery(new GetSyncedQuery());
        }

        /// <summary>
        /// Runs the same path lookup as GetEntryByPath, relative to this store's own sync folder.
        /// </summary>
        public IReadonlyLocalMember GetEntryByPathFromMain(string path)
        {
            return GetEntryByPath(path);
        }

        public void CorrectMoveBetweenStores(SyncPreparationData syncPreparationData)
        {
            var command = new CorrectMoveBetweenStoresCommand
            {
                SyncPreparationData = syncPreparationData
            };

            ExecuteCommand(command);
        }

        public void RecalculateFolderSize()
        {
            ExecuteCommand(new RecalculateFolderSizeCommand());
        }

        /// <summary>
        /// The path comparison service is resolved from the IoC container and given to the query
        /// with the searched path and the sync folder root, so path matching follows that service's
        /// rules.
        /// </summary>
        public IReadonlyLocalMember GetEntryByPath(string path)
        {
            var query = new GetEntryByPathQuery(IoCContainer.Resolve<IPathComparisonService>())
            {
                SearchedPath = path,
                RootPath = SyncFolder.SyncFolderPath
            };

            return ExecuteQuery(query);
        }

        public bool IsCryptPath(string luid, string path)
        {
            var query = new IsCryptPathQuery
            {
                SearchPath = path,
                Luid = luid,
                RootPath = SyncFolder.SyncFolderPath
            };

            return ExecuteQuery(query);
        }

        public void MergePlainFileMetadata(MetadataForMerge metadata)
        {
            var command = new MergePlainFileCommand { Metadata = metadata , Mapper = IoCContainer.Resolve<IMapper>() };

            ExecuteCommand(command);
        }
        
        public void MergePlainFolderMetadata(MetadataForMerge metadata)
        {
            var command = new MergePlainFolderCommand { Metadata = metadata, MemberHashesInvalidator = IoCContainer.Resolve<IMemberHashesInvalidator>() , Mapper = IoCContainer.Resolve<IMapper>() };

            ExecuteCommand(command);
        }
        
        public void PersistPlainMetadata(MetadataForUpdatePlainMember metadataForUpdate)
        {
            var command = new PersistPlainMetadataCommand
            {
                LocalMember = metadataForUpdate.UpdatedLocalMember,
                CloudMember = metadataForUpdate.UpdatedCloudMember,
            };

            ExecuteCommand(command);
        }

        /// <summary>
        /// Unlike PersistPlainMetadata, which copies only the updated local and cloud members into
        /// its command, this hands over the whole crypt metadata object.
        /// </summary>
        public void PersistCryptMetadata(MetadataForUpdateCryptMember metadataForUpdate)
        {
            var command = new PersistCryptMetadataCommand
            {
               Metadata = metadataForUpdate
            };

            ExecuteCommand(command);
        }

        public IReadOnlyCollection<IReadonlyLocalMember> GetAllLocalMembers()
        {
            return ExecuteQuery(new GetAllLocalMemberQuery());
        }

        public IReadOnlyCollection<IReadonlyCloudMember> GetAllCloudMembers()
        {
            return ExecuteQuery(new GetAllCloudMemberQuery());
        }

        /// <summary>
        /// Only the member's Id reaches the query;
        /// DeleteAllCloudMembersWithDeletionPendingFlagRecursively likewise passes only the cloud
        /// member's Id.
        /// </summary>
        public IReadOnlyCollection<IReadonlyLocalMember> GetContainingChildrenRecursively(IReadonlyLocalMember localMember)
        {
            return ExecuteQuery(new GetContainingChildrenRecursivelyQuery
            {
                LocalMemberId = localMember.Id,
            });
        }

        public void DeleteAllCloudMembersWithDeletionPendingFlagRecursively(CloudMember cloudMember)
        {
            var command = new DeleteAllCloudMembersWithDeletionPendingFlagRecursivelyCommand
            {
                CloudMemberId = cloudMember.Id
            };

            ExecuteCommand(command);
        }

        public long Count()
        {
            return ExecuteQuery(new CountQuery());
        }

        /// <summary>
        /// Reads HasLocalMemberRoot straight from the graph without ExecuteQuery or the locker, so
        /// it can run while a command or reload holds the locker; Initialize must have run.
        /// </summary>
        public bool HasLocalRoot()
        {
            return _memberGraph.HasLocalMemberRoot;
        }

        /// <summary>
        /// The strategy factory is resolved per call and given to the command with the subscription
        /// list.
        /// </summary>
        public void PersistOnDemandMember(List<SubscriptionInfo> subscriptionInfos)
        {
            var command = new PersistOnDemandMemberCommand()
            {
                SubscriptionInfos = subscriptionInfos, SyncStrategyFactory =
                    IoCContainer.Resolve<ISyncStrategyFactory>(),
            };

            ExecuteCommand(command);
        }

        public IReadOnlyCollection<IReadonlyCloudMember> GetCloudMembersByParentPid(string parentPid)
        {
            return ExecuteQuery(new GetCloudMembersByParentPidQuery { ParentPid = parentPid });
        }

        public IReadOnlyCollection<IReadonlyCloudMember> GetModifiedCloudMembers()
        {
            return ExecuteQuery(new GetModifiedCloudMemberQuery());
        }

        public void DeleteAllCloudMemberWithDeletionPendingTrue()
        {
            ExecuteCommand(new DeleteAllCloudMemberWithDeletionPendingTrueCommand());
        }

        public IReadOnlyCollection<CloudMember> GetCloudMembersByPids(IEnumerable<string> pids)
        {
            return ExecuteQuery(new GetCloudMemberByPidsQuery { Pids = pids });
        }
        
        public void UpdateMembersAfterCreateFileLocally(FileCreationData fileCreationData)
        {
            ExecuteCommand(new UpdateMembersAfterCreateFileLocallyCommand { CreationData = fileCreationData});
        }

        public void DeleteCloudById(long cloudMemberId)
        {
            ExecuteCommand(new DeleteCloudMemberByIdCommand { CloudMemberId = cloudMemberId});
        }
        
        public void UpdateLocalRootLuid(string newLuid)
        {
            ExecuteCommand(new UpdateLocalRootLuidCommand{NewLuid = newLuid});
        }

        public void PrepareInsertAndUpdateForSync(SyncPreparationData syncPreparationData)
        {
            var command = new PrepareInsertAndUpdateForSyncCommand
            {
                SyncPreparationData = syncPreparationData
            };

            ExecuteCommand(command);
        }

        /// <summary>
        /// The list is copied into a new List so later adds or removes on the caller's list do not
        /// change what the command sees; the LocalMember objects themselves are shared.
        /// </summary>
        public void PrepareDeletionForSync(IList<LocalMember> localMembersToDelete)
        {
            var command = new PrepareDeletionForSyncCommand
            {
                LocalMembersToDelete = new List<LocalMember>(localMembersToDelete)
            };

            ExecuteCommand(command);
        }

        /// <summary>
        /// Goes straight to a new local member repository, outside the locker, the unit of work and
        /// the graph.
        /// </summary>
        public long GetLastUsedLocalMemberId()
        {
            var repo = _syncDataStoreUtilityFactory.CreateLocalMemberRepository();

            return repo.GetLastUsedId();
        }

        public List<LocalMember> GetL2RPendingLocalMember()
        {
            return ExecuteQuery(new GetL2RPendingLocalMemberQuery());
        }

        /// <summary>
        /// The ids are handed over through SetLocalMemberIds rather than an object initializer.
        /// </summary>
        public void MarkMemberTreeWherePermissionMightHaveChanged(List<long> localMemberIds)
        {
            var command = new MarkMemberTreeWherePermissionMightHaveChangedCommand();

            command.SetLocalMemberIds(localMemberIds);

            ExecuteCommand(command);
        }

        public void InvalidateCHash(IReadonlyLocalMember readonlyLocalMember)
        {
            ExecuteCommand(new InvalidateChashCommand(readonlyLocalMember));
        }

        /// <summary>
        /// The team-folder flag is read from the cached current user once, when the command is
        /// built, and stored in the command.
        /// </summary>
        public void InvalidateRootCHashPersistent()
        {
            IoCContainer.Resolve<IUserCache>().TryGetCurrentUser(out var currentUser);
           
            ExecuteCommand(new InvalidateRootCHashPersistentCommand{IsTeamfolderSync = currentUser.IsTeamFolderSyncEnabled});
        }

        /// <summary>
        /// Both members are passed to the command in this order: toBeKept first, toBeRemoved
        /// second.
        /// </summary>
        public void ReplaceLuidOnConflictingLocalMember(IReadonlyLocalMember toBeKept, IReadonlyLocalMember toBeRemoved)
        {
            ExecuteCommand(new ReplaceLuidAndRemoveNotNeededMemberCommand(toBeKept, toBeRemoved));
        }

        /// <summary>
        /// Called only from ReloadMemberGraph, under both locks. A new initializer is built for
        /// each call around the existing graph instance, and the flag is set only after
        /// InitializeMemberGraph returns normally.
        /// </summary>
        private void InitializeMemberGraph(SyncRunRootData rootData)
        {
            CurrentApiSyncRootPath = rootData.ApiRootPath;
            _syncDataStoreUtilityFactory.CreateSyncDataStoreInitializer(_memberGraph)
                .InitializeMemberGraph(rootData);

            _isInitialized = true;
        }

        /// <summary>
        /// One unit of work per command, created around the shared graph inside the locker, so no
        /// two commands interleave and no query runs while a command is under way.
        /// </summary>
        private void ExecuteCommand(ISyncDataCommand command)
        {
            lock (_syncDbLockerService.Locker)
            {
                var unitOfWork = _syncDataStoreUtilityFactory.CreateUnitOfWork(_memberGraph);

                // Started before the try, so an exception from StartTransaction itself reaches the
                // caller without a Rollback call.
                unitOfWork.StartTransaction();

                try
                {
                    command.Execute(unitOfWork);
                }
                catch (Exception)
                {
                    // Any exception from Execute causes a Rollback and is rethrown with throw,
                    // which keeps the original stack trace; SaveChanges is then not reached.
                    unitOfWork.Rollback();
                    throw;
                }

                // Reached only when Execute returned normally, still inside the locker.
                unitOfWork.SaveChanges();
            }
        }

        /// <summary>
        /// Queries get the graph itself, with no unit of work or transaction, and hold the same
        /// locker as commands, so they never run between a command's start and its SaveChanges.
        /// </summary>
        private TResult ExecuteQuery<TResult>(ISyncDataQuery<TResult> query)
        {
         
                lock (_syncDbLockerService.Locker)
                {
                    return query.Execute(_memberGraph);
                }
        }
    }
}
