/*
 * Creates an encrypted folder in the cloud for a local folder, or reuses the one whose Pid is
 * already stored, and then uploads a new container key into it. Create does the work in one of two
 * ways. It either creates a directory under a random name, retrying on 409 conflicts, and stores
 * the new Pid and the local ini at once, or it fetches the existing directory's metadata and asks
 * the sync state machine to run again. Both paths then encrypt a freshly generated key with the
 * plain and randomized names, upload it as the container's key file, and hand the result to the
 * crypt metadata persister.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Core.Crypt;
using Core.Services;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Services;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Crypt;

public class CreateCryptContainerRemotely : ICreateFolderRemotelyStrategy
{
    private readonly IApiService _apiService;
    private readonly IContainerEncryptor _containerEncryptor;
    private readonly IContentKeyGenerator _contentKeyGenerator;
    private readonly ICryptMetaDataPersister _cryptMetaDataPersister;
    private readonly ILogger _logger;
    private readonly IMapper _mapper;
    private readonly IMemberHashesInvalidator _memberHashesInvalidator;
    private readonly ISyncDataStore _syncDataStore;
    private readonly ISyncStateMachine _syncStateMachine;
    private readonly ILocalContainerIni _localContainerIni;
    private readonly ILocalPathService _localPathService;
    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

    public CreateCryptContainerRemotely(IApiService apiService, IContainerEncryptor containerEncryptor, IContentKeyGenerator contentKeyGenerator,
        IWebExceptionAnalyzer webExceptionAnalyzer, ISyncDataStore syncDataStore, IMapper mapper, IMemberHashesInvalidator memberHashesInvalidator,
        ICryptMetaDataPersister cryptMetaDataPersister, ILogger logger,
        ISyncStateMachine syncStateMachine, ILocalContainerIni localContainerIni, ILocalPathService localPathService)
    {
        _apiService = apiService;
        _containerEncryptor = containerEncryptor;
        _contentKeyGenerator = contentKeyGenerator;
        _webExceptionAnalyzer = webExceptionAnalyzer;
        _syncDataStore = syncDataStore;
        _mapper = mapper;
        _memberHashesInvalidator = memberHashesInvalidator;
        _cryptMetaDataPersister = cryptMetaDataPersister;
        _logger = logger;
        _syncStateMachine = syncStateMachine;
        _localContainerIni = localContainerIni;
        _localPathService = localPathService;
    }

    /// <summary>
    /// Returns the API member and the cloud member built from it. The local member is changed in
    /// place: it gets its Pid (when new), its encrypted name and IsCrypt set to true.
    /// </summary>
    public async Task<HandleFileFolderResult> Create(string parentPid, LocalMember localMember)
    {
        bool wasSuccessfullyCreated = false;
        ApiMember? apiMember = null;
        string? randomName = null;

        // A Pid that is null, empty or whitespace counts as "not created yet", so only those
        // members take the create-and-retry path.
        if (ContainerDoesNotExistRemotely(localMember))
        {
            _logger.Info($"L2RCreate container '{localMember.Name}', Luid: '{localMember.Luid}'");
            // Only WebExceptions that the analyzer classes as 409 are swallowed, and the loop has
            // no attempt limit. Any other exception leaves Create with nothing uploaded beyond
            // what already succeeded.
            while (!wasSuccessfullyCreated)
            {
                try
                {
                    // A fresh random name is drawn on every attempt, so a 409 caused by a name
                    // clash is retried with a different name.
                    randomName = _containerEncryptor.GetRandomizedName();
                    GetDirInfoResponse createDirMetaDataResponse = await CreateDirectoryRemotely(parentPid, localMember.ModificationTime, randomName);
                    // The Pid is stored before the ini and the key upload. If a later step throws,
                    // the next Create for this member finds the Pid and takes the else branch,
                    // instead of creating a second directory.
                    PersistPid(localMember, createDirMetaDataResponse);
                    PersistCryptIni(localMember, randomName);
                    apiMember = _mapper.Map<ApiMember>(createDirMetaDataResponse);
                    wasSuccessfullyCreated = true;
                }
                catch (WebException e) when (_webExceptionAnalyzer.IsConflict409(e))
                {
                    _logger.Info($"L2RCreate container '{localMember.Name}', Luid: '{localMember.Luid}' failed with {e}");
                    // just retry in this case
                }
            }
        }
        else
        {
            _logger.Info($"L2RCreate container: Metadata exist for '{localMember.Name}', Luid: '{localMember.Luid}', Pid: '{localMember.Pid}'");
            // Reaching here means a Pid was stored earlier, for example by a Create that failed
            // after PersistPid. Another sync pass is requested, and the key is generated and
            // uploaded again below.
            TriggerResyncToFixPossibleKeyFileError();
            apiMember = _mapper.Map<ApiMember>(await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(localMember.Pid!, "")));
            // In this path the existing remote directory's name serves as the randomized name that
            // the key is bound to.
            randomName = apiMember.Name;
        }

        localMember.EncryptedName = randomName;
        CloudMember cloudMember = CreateCloudMemberForFolder(apiMember);
        // randomName is set on both paths: by the successful loop iteration or from the fetched
        // metadata.
        byte[] encryptedContainerKey = GenerateEncryptedContainerKey(localMember.Name, randomName!);
        // The key file is uploaded inside the container, with the container's Pid as parent, using
        // the folder's modification time for both timestamps.
        FileResponse containerKeyFileResponse = await UploadEncryptedContainerKey(apiMember.Pid!, localMember.ModificationTime, encryptedContainerKey);
        AdjustLocalMemberMovedBetweenSyncRoots(localMember);
        _cryptMetaDataPersister.L2RCreateCryptContainer(localMember, cloudMember, containerKeyFileResponse, encryptedContainerKey);

        return new HandleFileFolderResult
        {
            ApiMember = apiMember,
            CloudMember = cloudMember,
        };
    }

    /// <summary>
    /// Resets the container ini in the member's local folder and stores the randomized name in it,
    /// so the local side records the remote name.
    /// </summary>
    private void PersistCryptIni(LocalMember localMember, string randomName)
    {
        string localPath = _localPathService.GetLocalPath(localMember);
        _localContainerIni.ResetAndSave(localPath, randomName);
    }

    private static void AdjustLocalMemberMovedBetweenSyncRoots(LocalMember localMember)
    {
        if (!localMember.IsCrypt)
        {
            localMember.IsCrypt = true;
        }
    }

    private void TriggerResyncToFixPossibleKeyFileError()
    {
        _syncStateMachine.RunAgain();
    }

    private static bool ContainerDoesNotExistRemotely(LocalMember localMember)
    {
        return String.IsNullOrWhiteSpace(localMember.Pid);
    }

    private Task<GetDirInfoResponse> CreateDirectoryRemotely(string parentPid, DateTime mtime, string randomName)
    {
        // The same modification time is passed for both timestamp arguments of the create request.
        return _apiService.ExecuteWithAccessTokenAsync(new CreateDirByPidAndPath(parentPid, randomName, mtime, mtime));
    }

    private void PersistPid(LocalMember localMember, GetDirInfoResponse response)
    {
        localMember.Pid = response.Id;
        _syncDataStore.Update(localMember);
    }

    private Task<FileResponse> UploadEncryptedContainerKey(string containerPid, DateTime containerMTime, byte[] encryptedBytes)
    {
        string keyFileName = _containerEncryptor.GetContainerKeyName();
        return _apiService.ExecuteWithAccessTokenAsync(new PutFileFromBufferByPid(containerPid, keyFileName, encryptedBytes, containerMTime, containerMTime));
    }

    private CloudMember CreateCloudMemberForFolder(ApiMember apiMember)
    {
        CloudMember cloudMember = _mapper.Map<CloudMember>(apiMember);
        // Hashes are invalidated on the new cloud member before any children are attached to it.
        _memberHashesInvalidator.InvalidateBeforeAddingChildren(cloudMember);
        return cloudMember;
    }

    /// <summary>
    /// Every call generates a new content key. The returned bytes are that key encrypted together
    /// with the plain and randomized names, and they are what gets uploaded and persisted.
    /// </summary>
    private byte[] GenerateEncryptedContainerKey(string plainName, string randomContainerName)
    {
        ContentKey containerKey = _contentKeyGenerator.Generate();
        return _containerEncryptor.EncryptContainerKey(containerKey, plainName, randomContainerName);
    }
}
