/*
 * Uploads a new local file or folder to the remote side and updates the sync store to match.
 * Create checks the parent, runs a file or folder strategy from the factory, then re-reads the new
 * member's metadata from the API. The fresh values are copied onto the stored CloudMember and its
 * pending transfer state is cleared. For files, the parent's cached hashes are invalidated before
 * content upload. For folders, the parent LocalMember and parent CloudMember are marked as having
 * subdirectories.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Core.Services;
using Sync.Crypt.Exceptions;
using Sync.Persistence;
using Sync.SyncEngine;
using Sync.SyncTemplates;
using Core.Utils;
using Sync.SyncTemplates.Crypt;
using Sync.SyncTemplates.Plain;
using Core.Crypt;

namespace Sync.Services
{
    public class L2RCreateService : IL2RCreateService
    {
        private readonly IApiService _apiService;
        private readonly IDirectory _directory;
        private readonly IFile _file;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMemberHashesInvalidator _memberHashesInvalidator;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStrategyFactory _syncStrategyFactory;
        private readonly ILocalContainerIni _localContainerIni;

        public L2RCreateService(ILogger logger, IApiService apiService, IFile file,
            IMemberHashesInvalidator memberHashesInvalidator, ISyncStrategyFactory syncStrategyFactory,
            IDirectory directory, ISyncDataStore syncDataStore, IMapper mapper, ILocalContainerIni localContainerIni)

        {
            _logger = logger;
            _apiService = apiService;
            _file = file;
            _memberHashesInvalidator = memberHashesInvalidator;
            _syncStrategyFactory = syncStrategyFactory;
            _directory = directory;
            _syncDataStore = syncDataStore;
            _mapper = mapper;
            _localContainerIni = localContainerIni;
        }

        public async Task<ApiMember> Create(LocalMember parentLocalMember, LocalMember localMember,
            CancellationToken cancellationToken, string localMemberPath)
        {
            // Both checks run before any remote call, so a bad record never reaches the API.
            if (parentLocalMember is null)
            {
                throw new ArgumentException("parentLocalMember is null!");
            }

            if (!localMember.ParentId.HasValue)
            {
                throw new ArgumentException("LocalMember.ParentId is null!");
            }

            // The parent's Pid is the remote target; the parent record is used as passed, not
            // re-read.
            var parentPid = parentLocalMember.Pid;

            var creationResult = localMember.IsFile
                ? await HandleFile(parentPid, localMember, localMemberPath, cancellationToken)
                : await HandleDirectory(parentPid, localMember, localMemberPath);

            var apiMember = creationResult.ApiMember;
            var cloudMember = creationResult.CloudMember;
            var newPid = apiMember.Pid;

            if (localMember.IsFolder)
            {
                // Runs before the metadata re-read and only for folders.
                HandleMovedFileInFolderWithoutPid(localMember);
            }

            // get latest version of creation remote member data
            apiMember = await RereadApiMember(newPid);

            // Uses the re-read metadata so stored times, names and hashes match the server after
            // any content upload.
            UpdateCloudMember(apiMember, cloudMember);

            if (localMember.IsFolder)
            {
                // Set on the passed object only; this method does not store the parent
                // LocalMember.
                parentLocalMember.HasDirs = true;
                UpdateParentCloudMemberHasDirs(cloudMember);
            }

            return apiMember;
        }

        private async Task<ApiMember> RereadApiMember(string pid)
        {
            var result = await _apiService
                .ExecuteWithAccessTokenAsync(new GetMetadata(pid));
            return _mapper.Map<GetMetadataResponse, ApiMember>(result);
        }

        /// <summary>
        /// When at least one child of the new folder already has a Pid, the folder's modification
        /// time moves back one second and is saved. With no children, or only children without Pid,
        /// nothing changes.
        /// </summary>
        private void HandleMovedFileInFolderWithoutPid(LocalMember localMember)
        {
            if (_syncDataStore.GetLocalChildrenById(localMember.Id).All(x => x.Pid == null))
            {
                return;
            }

            _logger.Info("Additional fix time for locally moving file with pid to folder without pid. FolderPid: {0}",
                localMember.Pid);

            localMember.ModificationTime =
                localMember.ModificationTime.AddSeconds(-1);
            _syncDataStore.Update(localMember);
        }

        private void UpdateCloudMember(ApiMember apiMember, CloudMember cloudMember)
        {
            cloudMember.ModificationTime = apiMember.ModificationTime;
            cloudMember.Name = apiMember.Name;
            // Chash and Mhash are copied only for files; Nhash and Size are copied for both kinds.
            if (cloudMember.IsFile)
            {
                cloudMember.Chash = apiMember.Chash;
                cloudMember.Mhash = apiMember.Mhash;
            }

            cloudMember.Nhash = apiMember.Nhash;
            cloudMember.Size = apiMember.Size;
            cloudMember.PendingTransferState = Common.Enumerations.PendingTransferState.None;
            _syncDataStore.Update(cloudMember);
        }

        private void UpdateParentCloudMemberHasDirs(CloudMember cloudMember)
        {
            // Assumes the parent CloudMember exists in the store; there is no null check here.
            var cloudParentMember = _syncDataStore.FindCloudByPid(cloudMember.ParentPid);
            cloudParentMember.HasDirs = true;
            _syncDataStore.Update(cloudParentMember);
        }

        private async Task<HandleFileFolderResult> HandleFile(string parentPid, LocalMember localMember, string localMemberPath,
            CancellationToken cancellationToken)
        {
            // A missing file throws FileNotFoundException, which CreatedHandler records by path.
            if (!_file.Exists(localMemberPath))
            {
                throw new System.IO.FileNotFoundException(
                    $"CreationLocally: File has been deleted, moved or renamed, can't upload it!");
            }

            var createFileTemplate = _syncStrategyFactory.GetCreateFileRemotelyTemplate(localMember);
            var creationResult =
                await createFileTemplate.CreateAsync(cancellationToken, localMemberPath, parentPid, localMember,
                    localMember.UnixMtime());

            // Parent hashes are invalidated after the remote member exists but before content
            // upload, and only if the parent is in the store.
            UpdateCloudMemberForParent(parentPid);

            // Zero-size files are created without an upload. CreateAsync and UploadFileContent are
            // called on the same template in this order.
            if (localMember.Size > 0)
            {
                await createFileTemplate.UploadFileContent();
            }

            return creationResult;
        }

        private void UpdateCloudMemberForParent(string parentPid)
        {
            var parentCloudMember = _syncDataStore.FindCloudByPid(parentPid);
            if (parentCloudMember != null)
            {
                _memberHashesInvalidator.ChildCreatedIn(parentCloudMember);
                _syncDataStore.Update(parentCloudMember);
            }
        }

        private Task<HandleFileFolderResult> HandleDirectory(string parentPid, LocalMember localMember,
            string localMemberPath)
        {
            if (!_directory.Exists(localMemberPath))
            {
                throw new DirectoryNotFoundException(
                    $"Directory '{localMemberPath}' has been deleted, moved or renamed, can't upload it!");
            }

            var strategy = _syncStrategyFactory.GetCreateFolderRemotelyStrategy(localMember, localMemberPath);

            // Only these two folder strategies invalidate the container ini at the local path; any
            // other strategy from the factory skips that step.
            if (strategy is CreateCryptFolderRemotely || strategy is CreatePlainFolderRemotely)
            {
                _localContainerIni.InvalidateIni(localMemberPath);
            }
            
            // The strategy's task is returned unawaited, so its exceptions surface when Create
            // awaits it.
            return strategy.Create(parentPid, localMember);
        }
    }
}
