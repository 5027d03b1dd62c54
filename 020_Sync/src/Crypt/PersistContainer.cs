/*
 * Persists an on-demand crypt container from its subscription info. It fetches the container key
 * file's metadata synchronously, builds local and cloud records for the container and its key
 * file, then writes each side through the transaction persister. A side is written only if the
 * member graph has no member with that pid yet. The returned local member Id is also stored in the
 * subscription info. Containers are persisted without an overflow file.
 */
using AutoMapper;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Core.Crypt;
using Core.Models;
using Sync.Persistence;

namespace Sync.Crypt;

public class PersistContainer : IPersistMemberStrategy
{
    private readonly IApiService _apiService;
    private readonly IContainerEncryptor _containerEncryptor;
    private readonly ICryptMetaDataTransactionPersister _cryptMetaDataTransactionPersister;
    private readonly ILogger _logger;
    private readonly IMapper _mapper;
    private readonly ITask _taskFactory;

    public PersistContainer(IMapper mapper, IContainerEncryptor containerEncryptor, ITask taskFactory,
        IApiService apiService, ICryptMetaDataTransactionPersister cryptMetaDataTransactionPersister, ILogger logger)
    {
        _mapper = mapper;
        _containerEncryptor = containerEncryptor;
        _taskFactory = taskFactory;
        _apiService = apiService;
        _cryptMetaDataTransactionPersister = cryptMetaDataTransactionPersister;
        _logger = logger;
    }

    public long Persist(SubscriptionInfo subscriptionInfo, IUnitOfWork unitOfWork)
    {
        var apiMember = subscriptionInfo.OnDemandApiMember;
        var parentLocalMemberId = subscriptionInfo.ParentSubscriptionInfo?.LocalMemberId;
        var parentCloudMemberPid = subscriptionInfo.ParentSubscriptionInfo?.Pid;
        
        // All records are built before the graph checks, so they are prepared even when nothing is
        // written.
        var keyMetadata = FetchKeyMetadata(apiMember);
        var localMember = PrepareLocalMember(parentLocalMemberId, apiMember);
        var keyLocalMember = PrepareKeyLocalMember(keyMetadata, apiMember);
        
        var cloudMember = PrepareCloudMember(parentCloudMemberPid, apiMember);
        var keyCloudMember = _mapper.Map<Common.DB.Models.CloudMember>(keyMetadata);

        // When a local member with this pid already exists, its Id is reused and nothing local is
        // inserted. The cloud side is still checked on its own.
        if (unitOfWork.MemberGraph.ContainsLocalMemberByPid(apiMember.Pid))
        {
            subscriptionInfo.LocalMemberId = unitOfWork.MemberGraph.GetLocalMemberByPid(apiMember.Pid).Id;
        }
        else
        {
            _cryptMetaDataTransactionPersister.PersistLocalMemberMetaData(localMember, keyLocalMember, null, unitOfWork);
            subscriptionInfo.LocalMemberId = localMember.Id;
        }

        if (!unitOfWork.MemberGraph.ContainsCloudMemberByPid(apiMember.Pid))
        {
            _cryptMetaDataTransactionPersister.PersistCloudMemberMetaData(cloudMember, keyCloudMember, null, unitOfWork);
        }

        return subscriptionInfo.LocalMemberId;
    }

    /// <summary>
    /// Returns null when the container has no key file. If the request fails, the error is logged
    /// and null is also returned, so the container is then persisted without key records.
    /// </summary>
    private GetMetadataResponse? FetchKeyMetadata(ApiMember apiMember)
    {
        if (apiMember.KeyFile == null)
        {
            return null;
        }
            
        var containerKeyFileName = _containerEncryptor.GetContainerKeyName();
        // Example: Path "/a" with key name "k" gives "/a/k".
        var keyApiPath = apiMember.Path + "/" + containerKeyFileName;

        try
        {
            // Blocks the caller until the request completes, because Persist is synchronous.
            return _taskFactory.Run(async () =>
                    await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(string.Empty, keyApiPath)))
                .GetAwaiter()
                .GetResult();
        }
        catch (Exception e)
        {
            _logger.Warn($"Failed to download key metadata for container with pid '{apiMember.Pid}'", e);

            return null;
        }
    }
    
    private LocalMember PrepareLocalMember(long? parentId, ApiMember apiMember)
    {
        var localMember = _mapper.Map<LocalMember>(apiMember);
        localMember.IsCrypt = true;
        // The API name is kept as the encrypted name, and the local name becomes the stored Name.
        localMember.EncryptedName = apiMember.Name;
        localMember.Name = apiMember.LocalName;
        localMember.ParentId = parentId;
        
        return localMember;
    }

    /// <summary>
    /// No ParentId is set here. The transaction persister assigns it when it inserts the key
    /// record.
    /// </summary>
    private LocalMember? PrepareKeyLocalMember(GetMetadataResponse? keyMetadata, ApiMember apiMember)
    {
        if (keyMetadata == null)
        {
            return null;
        }
        
        var keyLocalMember = _mapper.Map<LocalMember>(keyMetadata);
        keyLocalMember.IsCrypt = true;
        keyLocalMember.EncryptedName = keyMetadata.Name;
        keyLocalMember.EncryptedBytes = apiMember.KeyFile;

        return keyLocalMember;
    }

    private CloudMember PrepareCloudMember(string? parentPid, ApiMember apiMember)
    {
        var cloudMember = _mapper.Map<CloudMember>(apiMember);
        cloudMember.ParentPid = parentPid;

        return cloudMember;
    }
}
