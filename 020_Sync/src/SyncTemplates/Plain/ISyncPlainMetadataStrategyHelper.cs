/*
 * Declares synchronous metadata collectors for four cases, update, R2L move, R2L create and merge,
 * each returning its own type. Update and move take the existing LocalMember and CloudMember,
 * create needs only the ApiMember and parent id, and merge takes no CloudMember.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncTemplates.Plain
{
    public interface ISyncPlainMetadataStrategyHelper
    {
        MetadataForUpdatePlainMember CollectMetadataForUpdate(LocalMember existingLocalMember, CloudMember existingCloudMember, ApiMember apiMember, long parentLocalMemberId);

        MetadataForR2LMove CollectMetadataForR2LMove(LocalMember existingLocalMember, CloudMember existingCloudMember, ApiMember apiMember, long parentLocalMemberId);

        MetadataForR2LCreate CollectMetadataForR2LCreate(ApiMember apiMember, long parentLocalMemberId);

        MetadataForMerge CollectMetadataForMerge(LocalMember existingLocalMember, ApiMember apiMember, long parentId);
    }

}
