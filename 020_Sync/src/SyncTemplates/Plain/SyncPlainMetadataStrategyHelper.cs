/*
 * Builds the transfer objects that the plain metadata strategy passes to the sync store. Each
 * object combines values from the remote ApiMember with identity fields of existing local and
 * cloud rows and with a subscription type worked out from the parent. Update rebuilds whole
 * LocalMember and CloudMember objects through the mapper, while create, merge and move fill in
 * only the fields their store calls need. Parent rows are read from the store by local id, so the
 * parent must already exist there.
 */
using AutoMapper;
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Core.Sync;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.Services;

namespace Sync.SyncTemplates.Plain;

public class SyncPlainMetadataStrategyHelper : ISyncPlainMetadataStrategyHelper
{
    private readonly IFileService _fileService;
    private readonly ILocalPathService _localPathService;
    readonly IMapper _mapper;
    readonly ISelectiveSyncHelper _selectiveSyncHelper;
    readonly ISubscriptionService _subscriptionService;
    readonly ISyncDataStore _syncDataStore;

    public SyncPlainMetadataStrategyHelper(
        IMapper mapper,
        ISubscriptionService subscriptionService,
        ISelectiveSyncHelper selectiveSyncHelper,
        ISyncDataStore syncDataStore,
        IFileService fileService,
        ILocalPathService localPathService
    )
    {
        _mapper = mapper;
        _subscriptionService = subscriptionService;
        _selectiveSyncHelper = selectiveSyncHelper;
        _syncDataStore = syncDataStore;
        _fileService = fileService;
        _localPathService = localPathService;
    }

    public MetadataForUpdatePlainMember CollectMetadataForUpdate(
        LocalMember existingLocalMember,
        CloudMember existingCloudMember,
        ApiMember apiMember,
        long parentLocalMemberId)
    {
        // Existing members may be null; the Prepare methods then return purely mapped objects with
        // no ids carried over.
        var updatedLocal = PrepareUpdatedLocalMember(existingLocalMember, apiMember, parentLocalMemberId);
        var updatedCloud = PrepareUpdatedCloudMember(existingCloudMember, apiMember);

        return new MetadataForUpdatePlainMember
        {
            UpdatedLocalMember = updatedLocal,
            UpdatedCloudMember = updatedCloud
        };
    }

    public MetadataForR2LCreate CollectMetadataForR2LCreate(ApiMember apiMember, long parentLocalMemberId)
    {
        // The parent is read here and again inside GetSubscriptionType; its path on disk gives the
        // parent's Luid from the file service.
        LocalMember localParent = _syncDataStore.FindLocalById(parentLocalMemberId);
        var localPath = _localPathService.GetLocalPath(localParent);

        return new MetadataForR2LCreate
        {
            LocalMemberParentId = parentLocalMemberId,
            LocalMemberParentLuid = _fileService.GetLuid(localPath),
            LocalMemberSubscriptionType = GetSubscriptionType(apiMember, parentLocalMemberId),
            ApiMember = apiMember
        };
    }

    /// <summary>
    /// The parentId argument, not existingLocalMember.ParentId, sets both the stored parent and the
    /// subscription lookup.
    /// </summary>
    public MetadataForMerge CollectMetadataForMerge(LocalMember existingLocalMember, ApiMember apiMember, long parentId)
    {
        return new MetadataForMerge
        {
            LocalMemberId = existingLocalMember.Id,
            LocalMemberParentId = parentId,
            LocalMemberSubscriptionType = GetSubscriptionType(apiMember, parentId),
            ApiMember = apiMember
        };
    }

    /// <summary>
    /// Name and both hashes come from the ApiMember for the local and the cloud row alike; the
    /// local parent is a local id, while the cloud parent is the remote ParentPid.
    /// </summary>
    public MetadataForR2LMove CollectMetadataForR2LMove(LocalMember existingLocalMember,
        CloudMember existingCloudMember, ApiMember apiMember, long parentLocalMemberId)
    {
        return new MetadataForR2LMove
        {
            UpdatedLocalMemberId = existingLocalMember.Id,
            UpdatedLocalMemberName = apiMember.Name,
            UpdatedLocalMemberNhash = apiMember.Nhash,
            UpdatedLocalMemberParentId = parentLocalMemberId,
            UpdatedLocalMemberSubscriptionType = GetSubscriptionType(apiMember, parentLocalMemberId),
            UpdatedLocalMemberMhash = apiMember.Mhash,
            UpdatedCloudMemberId = existingCloudMember.Id,
            UpdatedCloudMemberName = apiMember.Name,
            UpdatedCloudMemberNhash = apiMember.Nhash,
            UpdatedCloudMemberParentPid = apiMember.ParentPid,
            UpdatedCloudMemberMhash = apiMember.Mhash
        };
    }

    LocalMember PrepareUpdatedLocalMember(LocalMember existingLocalMember, ApiMember apiMember, long parentLocalMemberId)
    {
        // The mapper yields a new object, so existingLocalMember itself is never changed.
        var mappedLocalMember = _mapper.Map<LocalMember>(apiMember);
        mappedLocalMember.ParentId = parentLocalMemberId;
        // ParentId and SubscriptionType are set after mapping, so whatever the mapper put in them
        // is overwritten.
        mappedLocalMember.SubscriptionType = GetSubscriptionType(apiMember, parentLocalMemberId);

        // This runs last so the kept Id and Luid are not overwritten by mapped values; all other
        // fields come from the ApiMember.
        ApplyValuesFromExistingLocalMember(existingLocalMember, mappedLocalMember);

        return mappedLocalMember;
    }

    SubscriptionType GetSubscriptionType(ApiMember apiMember, long parentLocalMemberId)
    {
        // Members the tree view cannot select are always Checked, whatever the parent's
        // subscription is.
        if (IsNotSelectableInTreeView(apiMember))
        {
            return SubscriptionType.Checked;
        }
        // FindLocalById must return a row; its SubscriptionType together with the member's Pid and
        // folder flag decide the result.
        var parent = _syncDataStore.FindLocalById(parentLocalMemberId);
        return _subscriptionService.GetSubscriptionTypeByParent(apiMember.Pid, apiMember.IsFolder,
            parent.SubscriptionType);
    }

    bool IsNotSelectableInTreeView(ApiMember apiMember)
    {
        return !_selectiveSyncHelper.IsSelectableInTreeView(apiMember);
    }

    static void ApplyValuesFromExistingLocalMember(LocalMember existingLocalMember, LocalMember mappedLocalMember)
    {
        // With a null existing member the mapped Id and Luid stay as the mapper set them.
        if (existingLocalMember != null)
        {
            mappedLocalMember.Id = existingLocalMember.Id;
            mappedLocalMember.Luid = existingLocalMember.Luid;
        }
    }

    CloudMember PrepareUpdatedCloudMember(CloudMember existingCloudMember, ApiMember apiMember)
    {
        // As with the local member, a fresh mapped object is returned and the existing one is left
        // untouched.
        var mappedCloudMember = _mapper.Map<CloudMember>(apiMember);

        ApplyValuesFromExistingCloudMember(existingCloudMember, mappedCloudMember);

        return mappedCloudMember;
    }

    static void ApplyValuesFromExistingCloudMember(CloudMember existingCloudMember, CloudMember mappedCloudMember)
    {
        if (existingCloudMember != null)
        {
            // Id, PendingTransferState and DeletionPending are carried over from the stored row
            // rather than taken from the ApiMember.
            mappedCloudMember.Id = existingCloudMember.Id;
            mappedCloudMember.PendingTransferState = existingCloudMember.PendingTransferState;
            mappedCloudMember.DeletionPending = existingCloudMember.DeletionPending;
        }
    }
}
