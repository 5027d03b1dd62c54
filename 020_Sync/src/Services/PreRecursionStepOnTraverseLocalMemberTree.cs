/*
 * Prepares one folder of the local member tree before the traversal descends into it. It validates
 * the folder and reconciles its subscription type with its parent's. When that type changed, it
 * also sets up the safety copy path, settles presync conflicts, makes sure the folder exists with
 * a Luid, and rewrites the container ini. The result tells the caller whether to recurse and hands
 * over the loaded children. The safety path and the create-safety flag are passed by reference, so
 * values set here are visible to the caller.
 */
using System.Threading;
using AutoMapper;
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Core.Crypt;
using Core.Services;
using Core.Utils;
using Sync.Persistence;
using Path = System.IO.Path;

namespace Sync.Services
{
    public partial class PreRecursionStepOnTraverseLocalMemberTree : IPreRecursionStepOnTraverseLocalMemberTree
    {
        private readonly IConflictOnPresync _conflictOnPresync;
        private readonly IFileService _fileService;
        private readonly ILocalContainerIni _localContainerIni;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMasterSafetyNameService _masterSafetyNameService;
        private readonly IPath _path;
        private readonly ISafeIoService _safeIoService;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly IValidateMemberService _validateMemberService;

        public PreRecursionStepOnTraverseLocalMemberTree(IConflictOnPresync conflictOnPresync,
            IMasterSafetyNameService masterSafetyNameService, IFileService fileService,
            IValidateMemberService validateMemberService, ISubscriptionService subscriptionService,
            ISyncDataStore syncDataStore, IMapper mapper, ILogger logger, IPath path, ISafeIoService safeIoService,
            ILocalContainerIni localContainerIni)
        {
            _conflictOnPresync = conflictOnPresync;
            _masterSafetyNameService = masterSafetyNameService;
            _fileService = fileService;
            _validateMemberService = validateMemberService;
            _subscriptionService = subscriptionService;
            _mapper = mapper;
            _logger = logger;
            _syncDataStore = syncDataStore;
            _path = path;
            _safeIoService = safeIoService;
            _localContainerIni = localContainerIni;
        }

        public PreRecursionResult Execute(LocalMember currentFolder, IReadonlyLocalMember parentFolder,
            string localPath, ref string safetyFolderPath, ref bool createSafetyFolder, CancellationToken ct)
        {
            // A folder that is not fully encrypted is skipped before the cancellation check or any
            // store access.
            if (!currentFolder.IsFullyEncrypted())
            {
                // Do not recurse down this tree
                return new PreRecursionResult(null, null, null, false, true);
            }

            ct.ThrowIfCancellationRequested();

            var subscription = _subscriptionService.GetByLocalMemberId(currentFolder.Id);
            // Validation decides canBeSynced. An unsyncable folder still has its subscription type
            // updated and its children returned, but skips every disk step below.
            var validationMemberResult = _validateMemberService.ValidateCanBeSynced(currentFolder, localPath);
            var canBeSynced = validationMemberResult.IsValid;
            LogCannotBeSynced(currentFolder, localPath, canBeSynced);
            LogPendingSubscription(currentFolder, subscription);
            // The update below mutates currentFolder, so the old type must be read first for the
            // change test.
            var oldSubType = currentFolder.SubscriptionType;

            _subscriptionService.UpdateFolderSubscriptionTypeAccordingToParent(
                currentFolder,
                parentFolder.SubscriptionType,
                subscription);

            // Example: if the update turns a Checked folder into Unchecked, the safety path is set
            // up and the step returns right after, before conflict handling, Luid or ini.
            if (canBeSynced
                && IsSubTypeChanged(oldSubType, currentFolder))
            {
                safetyFolderPath = HandleSafetyCopy(currentFolder, parentFolder, localPath, safetyFolderPath,
                    ref createSafetyFolder, subscription);

                if (currentFolder.SubscriptionType == SubscriptionType.Unchecked)
                {
                    // all below folders are no child components, so no conflict handling is needed. 
                    return new PreRecursionResult(LoadChildren(currentFolder), validationMemberResult, subscription,
                        true, false);
                }

                // When the conflict handler reports the folder as handled, the result tells the
                // caller not to descend, and no Luid or ini work happens.
                if (_conflictOnPresync.Handled(currentFolder, localPath, subscription))
                {
                    // Dont enter the tree
                    return new PreRecursionResult(null, validationMemberResult, subscription, true, true);
                }

                // Luid and ini are only refreshed on a type change, so a folder whose type is
                // unchanged keeps its stored Luid.
                EnsureLuidFor(currentFolder, localPath);

                CreateIniForContainer(currentFolder, localPath);
            }

            // Every result that does not stop recursion returns the loaded children, including
            // folders that cannot be synced, with canBeSynced passed through.
            return new PreRecursionResult(LoadChildren(currentFolder), validationMemberResult, subscription,
                canBeSynced, false);
        }

        /// <summary>
        /// Only container folders get an ini, reset and saved with the folder's encrypted name.
        /// </summary>
        private void CreateIniForContainer(LocalMember currentFolder, string localPath)
        {
            if (currentFolder.IsContainer())
            {
                _localContainerIni.ResetAndSave(localPath, currentFolder.EncryptedName);
            }
        }

        private static bool IsSubTypeChanged(SubscriptionType currentSubType,
            IReadonlyLocalMember currentFolder) => currentSubType != currentFolder.SubscriptionType;

        /// <summary>
        /// Returns the safety path for this folder and may flip createSafetyFolder. A copy is
        /// needed when the flag arrives already set or this folder's subscription moves to
        /// Unchecked. The returned path stays empty when no copy applies or the parent is
        /// read-only.
        /// </summary>
        private string HandleSafetyCopy(IReadonlyLocalMember currentFolder, IReadonlyLocalMember parentMember,
            string localFolderPath,
            string safetyFolderPath, ref bool createSafetyFolder, Subscription subscription)
        {
            // Example for the else branch: with safetyFolderPath 'S' and folder 'Docs' the result
            // is 'S\Docs' on Windows, so each nested folder mirrors its place below the safety
            // root.
            if (string.IsNullOrEmpty(safetyFolderPath))
            {
                // handle safety only if not already in safety
                if (createSafetyFolder || SubscriptionChangedToUnchecked(subscription))
                {
                    // we have to create the safety copy
                    if (parentMember.Writable)
                    {
                        // here we can do it right away
                        var localPath = _path.GetDirectoryName(localFolderPath);
                        // The path is built from the folder's own name, its parent's id, and the
                        // directory that contains the folder.
                        safetyFolderPath = _masterSafetyNameService.GetSafetyFolderPath(currentFolder.Name,
                            parentMember.Id,
                            localPath);
                        createSafetyFolder = false;
                    }
                    else
                    {
                        // we'll have to create the safety copy when our parent becomes writeable
                        createSafetyFolder = true;
                    }
                }
            }
            else
            {
                // Create or next subfolder of the current safety copy
                safetyFolderPath = Path.Combine(safetyFolderPath, currentFolder.Name);
            }

            return safetyFolderPath;
        }

        /// <summary>
        /// A null subscription means no pending change, so on its own it never triggers a safety
        /// copy.
        /// </summary>
        private bool SubscriptionChangedToUnchecked(Subscription subscription) => subscription != null &&
                                                                                  subscription.NewSubType ==
                                                                                  SubscriptionType.Unchecked;

        private void EnsureLuidFor(LocalMember localMember, string localPath)
        {
            // The directory is created first, so the Luid written onto the record is read from a
            // folder present on disk.
            _safeIoService.EnsureDirectory(localPath);
            localMember.Luid = _fileService.GetLuid(localPath);
        }

        private void LogPendingSubscription(LocalMember currentFolder, Subscription subscription)
        {
            if (IsPendingSubscription(subscription)) _logger.Info($"Sub is pending: Id: {currentFolder.Id}, " +
                                                                  $"OldSubType: {subscription.SubType}, " +
                                                                  $"NewSubtype: {subscription.NewSubType}");
        }

        /// <summary>
        /// Pending means the stored new type differs from the current one; this check is used only
        /// for logging.
        /// </summary>
        private static bool IsPendingSubscription(Subscription subscription) =>
            subscription != null && subscription.NewSubType != subscription.SubType;

        private void LogCannotBeSynced(LocalMember currentFolder, string localPath,
            bool canBeSynced)
        {
            if (!canBeSynced)
            {
                _logger.Info("Current folder is not syncable: " +
                             $"Pid: {currentFolder.Pid}, " +
                             $"Id: {currentFolder.Id}, " +
                             $"Path: '{localPath}')  in LocalUpdateService.");
            }
        }

        /// <summary>
        /// The stored children as new LocalMember objects, which the post-recursion step updates and
        /// saves.
        /// </summary>
        private List<LocalMember> LoadChildren(IReadonlyLocalMember currentFolder)
        {
            return _syncDataStore.GetLocalChildrenById(currentFolder.Id).Select(child => _mapper.Map<LocalMember>(child)).ToList();
        }
    }
}
