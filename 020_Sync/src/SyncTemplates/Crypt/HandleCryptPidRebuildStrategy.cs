/*
 * Re-links a crypt member's local key file, and its overflow file when one is required, to the
 * remote files after a Pid rebuild. It fetches the remote metadata for those files, copies the
 * remote ids into the matching local members and maps the metadata to cloud members. Everything is
 * then stored through a single data-store call. If the local key member is missing, it instead
 * lets the metadata collector attach crypt metadata from the API and stops there.
 */
using Common.DB.Models;
using Core.API;
using Core.Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.Synchronization;
using AutoMapper;

namespace Sync.SyncTemplates.Crypt;

public class HandleCryptPidRebuildStrategy : IHandlePidRebuildStrategy
{
    private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
    private readonly ICryptMemberProvider _cryptMemberProvider;
    private readonly ICryptMetaDataProvider _cryptMetaDataProvider;
    private readonly IMapper _mapper;
    private readonly IMetadataCollector _metadataCollector;
    private readonly ISyncDataStore _syncDataStore;

    public HandleCryptPidRebuildStrategy(ICryptMemberAnalyzer cryptMemberAnalyzer, ICryptMetaDataProvider cryptMetaDataProvider,
            ICryptMemberProvider cryptMemberProvider, IMapper mapper, ISyncDataStore syncDataStore, IMetadataCollector metadataCollector)
    {

        _cryptMemberAnalyzer = cryptMemberAnalyzer;
        _cryptMetaDataProvider = cryptMetaDataProvider;
        _cryptMemberProvider = cryptMemberProvider;
        _mapper = mapper;
        _syncDataStore = syncDataStore;
        _metadataCollector = metadataCollector;
    }

    public async Task HandlePidRebuild(SyncPassWorkItem item)
    {
        // Both remote lookups run before the key-member check, so they are made even when the
        // method then takes the cleaned-up path.
        var keyMeta = await GetKeyMetadata(item.ApiMember);
        var overflowMeta = await GetOverflowMetadata(item);

        var keyMember = _cryptMemberProvider.GetLocalMember(item.LocalMember.KeyId);
        if (CryptMetadataHaveBeenCleanedUp(keyMember))
        {
            await _metadataCollector.AttachMissingCryptMetadataFromApi(item.ApiMember, item.CloudMember, item.LocalMember, nameof(HandlePidRebuild));
            return;
        }

        keyMember.Pid = keyMeta.Id;
        var cloudKeyMember = _mapper.Map<GetMetadataResponse, CloudMember>(keyMeta);

        var keyFileMetadata = new KeyFileMetadata { LocalKeyFile = keyMember, CloudKeyFile = cloudKeyMember };

        // When no overflow is required, an empty OverflowFileMetadata is still passed, so the
        // persist call never gets null for it.
        var persistData = new OverflowFileMetadata();
        if (overflowMeta is not null)
        {
            // The crypt member's OverflowId selects the local overflow record, which then takes
            // the remote overflow file's id.
            var overflowMember = _cryptMemberProvider.GetLocalMember(item.LocalMember.OverflowId);
            overflowMember.Pid = overflowMeta.Id;
            var cloudOverflowMember = _mapper.Map<GetMetadataResponse, CloudMember>(overflowMeta);

            persistData.CurrentLocalOverflowFile = overflowMember;
            persistData.CurrentCloudOverflowFile = cloudOverflowMember;
        }

        // The main member's Pid is taken from the API member, and its cloud Chash is cleared
        // before everything is persisted together.
        item.LocalMember.Pid = item.ApiMember.Pid;
        item.CloudMember.Chash = null;

        _syncDataStore.R2LUpdateCryptMemberAfterPidRebuild(item.LocalMember, item.CloudMember, keyFileMetadata, persistData);
    }

    private static bool CryptMetadataHaveBeenCleanedUp(LocalMember keyMember)
    {
        // The connected key file should always be present, exception is when the key files has been deleted,
        // in which case we will be cleaning out and removing all members crypt meta data,
        // so if the key member doesn't exist, then we can assume that's the case
        return keyMember is null;
    }

    private async Task<GetMetadataResponse> GetKeyMetadata(ApiMember apiMember)
    {
        return await _cryptMetaDataProvider.GetKeyFileMetaData(apiMember);
    }

    private async Task<GetMetadataResponse> GetOverflowMetadata(SyncPassWorkItem item)
    {
        // Overflow metadata is fetched only when the analyzer says this member needs an overflow
        // file; otherwise the result is null.
        return _cryptMemberAnalyzer.RequiresOverflow(item.LocalMember) ? await _cryptMetaDataProvider.GetOverflowFileMetaData(item.ApiMember) : null;
    }
}
