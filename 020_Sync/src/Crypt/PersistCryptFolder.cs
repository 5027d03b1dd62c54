/*
 * Persists an on-demand crypt folder from its subscription info. It fetches metadata for the
 * folder's key file and overflow file synchronously, builds local and cloud records for the folder
 * and both files, then writes each side through the transaction persister. A side is written only
 * if the member graph has no member with the folder's pid. The two fetches fail differently. A
 * failed key fetch is logged and the folder is stored without key records. A failed overflow fetch
 * throws, and because both fetches run before any insert, nothing is written in that case.
 */
using AutoMapper;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Core.Crypt;
using Core.Models;
using Crypt;
using Sync.Persistence;

namespace Sync.Crypt;

public class PersistCryptFolder : IPersistMemberStrategy
{
    private readonly IApiService _apiService;
    private readonly IContentNameEncryptor _contentNameEncryptor;
    private readonly ICryptMetaDataTransactionPersister _cryptMetaDataTransactionPersister;
    private readonly ILogger _logger;
    private readonly IMapper _mapper;
    private readonly IOverflowFileNameProvider _overflowFileNameProvider;
    private readonly ITask _taskFactory;

    public PersistCryptFolder(IMapper mapper, IContentNameEncryptor contentNameEncryptor, ITask taskFactory,
        IApiService apiService, ICryptMetaDataTransactionPersister cryptMetaDataTransactionPersister, ILogger logger,
        IOverflowFileNameProvider overflowFileNameProvider)
    {
        _mapper = mapper;
        _contentNameEncryptor = contentNameEncryptor;
        _taskFactory = taskFactory;
        _apiService = apiService;
        _cryptMetaDataTransactionPersister = cryptMetaDataTransactionPersister;
        _logger = logger;
        _overflowFileNameProvider = overflowFileNameProvider;
    }

    public long Persist(SubscriptionInfo subscriptionInfo, IUnitOfWork unitOfWork)
    {
        var apiMember = subscriptionInfo.OnDemandApiMember;
        var parentLocalMemberId = subscriptionInfo.ParentSubscriptionInfo?.LocalMemberId;
        var parentCloudMemberPid = subscriptionInfo.ParentSubscriptionInfo?.Pid;
        
        // The key file name depends on the parent's plain key, so the parent subscription info is
        // dereferenced here directly.
        var keyMetadata = FetchKeyMetadata(apiMember, subscriptionInfo.ParentSubscriptionInfo.PlainKey);
        var overflowMetadata = FetchOverflowMetadata(apiMember);
        
        var localMember = PrepareLocalMember(parentLocalMemberId, apiMember);
        var keyLocalMember = PrepareKeyLocalMember(keyMetadata, apiMember);
        var overflowLocalMember = PrepareOverflowLocalMember(overflowMetadata, apiMember);

        var cloudMember = PrepareCloudMember(parentCloudMemberPid, apiMember);
        var keyCloudMember = _mapper.Map<Common.DB.Models.CloudMember>(keyMetadata);
        var overflowCloudMember = _mapper.Map<Common.DB.Models.CloudMember>(overflowMetadata);

        // An existing local member with this pid supplies the Id and blocks the local insert. The
        // cloud side is checked separately, so only one side may end up written.
        if (unitOfWork.MemberGraph.ContainsLocalMemberByPid(apiMember.Pid))
        {
            subscriptionInfo.LocalMemberId = unitOfWork.MemberGraph.GetLocalMemberByPid(apiMember.Pid).Id;
        }
        else
        {
            _cryptMetaDataTransactionPersister.PersistLocalMemberMetaData(localMember, keyLocalMember,
                overflowLocalMember, unitOfWork);
            subscriptionInfo.LocalMemberId = localMember.Id;
        }

        if (!unitOfWork.MemberGraph.ContainsCloudMemberByPid(apiMember.Pid))
        {
            _cryptMetaDataTransactionPersister.PersistCloudMemberMetaData(cloudMember, keyCloudMember,
                overflowCloudMember, unitOfWork);
        }

        return subscriptionInfo.LocalMemberId;
    }

    /// <summary>
    /// The key file's name is not stored on the member. It is recomputed by encrypting the folder's
    /// plain local name with the parent's content key, and the KeyFileName of the result is taken.
    /// The folder path is then joined to it with "/".
    /// </summary>
    private GetMetadataResponse? FetchKeyMetadata(ApiMember apiMember, ContentKey parentKey)
    {
        if (apiMember.KeyFile == null)
        {
            return null;
        }

        var keyFileName = _contentNameEncryptor.EncryptDirName(apiMember.LocalName!, parentKey).KeyFileName;
        var keyApiPath = apiMember.Path + "/" + keyFileName;

        // Blocks until the request finishes. Any exception is logged and turned into a null
        // result.
        try
        {
            return _taskFactory.Run(async () =>
                    await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(string.Empty, keyApiPath)))
                .GetAwaiter()
                .GetResult();
        }
        catch (Exception e)
        {
            _logger.Warn($"Failed to download key metadata for crypt folder with pid '{apiMember.Pid}'", e);

            return null;
        }
    }

    /// <summary>
    /// The overflow file name comes from the provider and is joined to the folder's path with "/".
    /// The result is null only when the member has no overflow file bytes.
    /// </summary>
    private GetMetadataResponse? FetchOverflowMetadata(ApiMember apiMember)
    {
        if (apiMember.OverflowFile == null)
        {
            return null;
        }

        var overflowFileName = _overflowFileNameProvider.GetOverflowFileName(apiMember);
        var overflowApiPath = apiMember.Path + "/" + overflowFileName;

        try
        {
            return _taskFactory.Run(async () =>
                    await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(string.Empty, overflowApiPath)))
                .GetAwaiter()
                .GetResult();
        }
        catch (Exception e)
        {
            // Wraps the error together with the member, so Persist stops before the transaction
            // persister is called.
            throw new PersistenceFailedException(e, apiMember);
        }
    }

    /// <summary>
    /// The encrypted API name goes to EncryptedName, and the plain local name becomes Name.
    /// ParentId is the parent subscription's local member Id, which is null when there is no
    /// parent.
    /// </summary>
    private LocalMember PrepareLocalMember(long? parentId, ApiMember apiMember)
    {
        var localMember = _mapper.Map<LocalMember>(apiMember);
        localMember.IsCrypt = true;
        localMember.EncryptedName = apiMember.Name;
        localMember.Name = apiMember.LocalName;
        localMember.ParentId = parentId;

        return localMember;
    }

    /// <summary>
    /// ParentId is left for the transaction persister. The key file's bytes come from the API
    /// member, not from the metadata response.
    /// </summary>
    private LocalMember? PrepareKeyLocalMember(GetMetadataResponse? keyMetadata, ApiMember apiMember)
    {
        if (keyMetadata == null)
        {
            return null;
        }

        var localMember = _mapper.Map<LocalMember>(keyMetadata);
        localMember.IsCrypt = true;
        localMember.EncryptedName = keyMetadata.Name;
        localMember.EncryptedBytes = apiMember.KeyFile;

        return localMember;
    }

    /// <summary>
    /// As with the key file, the metadata supplies the record, the encrypted bytes come from the
    /// member's OverflowFile, and the parent is assigned later.
    /// </summary>
    private LocalMember? PrepareOverflowLocalMember(GetMetadataResponse? overflowMetadata, ApiMember apiMember)
    {
        if (overflowMetadata == null)
        {
            return null;
        }

        var localMember = _mapper.Map<LocalMember>(overflowMetadata);
        localMember.IsCrypt = true;
        localMember.EncryptedName = overflowMetadata.Name;
        localMember.EncryptedBytes = apiMember.OverflowFile;

        return localMember;
    }

    private CloudMember PrepareCloudMember(string? parentPid, ApiMember apiMember)
    {
        var cloudMember = _mapper.Map<CloudMember>(apiMember);
        cloudMember.ParentPid = parentPid;

        return cloudMember;
    }
}
