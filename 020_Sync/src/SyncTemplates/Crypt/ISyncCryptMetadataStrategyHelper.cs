/*
 * Declares two asynchronous collectors that build a MetadataForUpdateCryptMember from the old
 * LocalMember, the old CloudMember, the ApiMember and the parent's local id: one for updates, one
 * for R2L renames and moves.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;
using Sync.Synchronization.Crypt;

namespace Sync.SyncTemplates.Crypt
{
    public interface ISyncCryptMetadataStrategyHelper
    {
        Task<MetadataForUpdateCryptMember> CollectMetadataForUpdate(LocalMember oldLocalMember, CloudMember oldCloudMember, ApiMember apiMember, long parentLocalMemberId);
        Task<MetadataForUpdateCryptMember> CollectMetadataForR2LRenameMove(LocalMember oldLocalMember, CloudMember oldCloudMember, ApiMember apiMember, long parentLocalMemberId);

    }
}
