/*
 * Declares how updated local members, cloud members and key-file and overflow-file metadata are
 * derived from an existing record plus an ApiMember. Member updates come in a plain form and a
 * ForR2LRenameMove form. Key and overflow updates come as Task-returning forms and as synchronous
 * forms that take a FileResponse. Parent, key and overflow ids are nullable long values.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Core.API;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Crypt;

public interface ICryptMemberProvider
{
    LocalMember GetUpdatedLocalMember(LocalMember localMember, ApiMember apiMember,
        long? parentLocalMemberId);

    LocalMember GetUpdatedLocalMemberForR2LRenameMove(LocalMember localMember, ApiMember apiMember,
        long? parentLocalMemberId);

    CloudMember GetUpdatedCloudMember(CloudMember cloudMember, ApiMember apiMember);
    CloudMember GetUpdatedCloudMemberForR2LRenameMove(CloudMember oldCloudMember, ApiMember apiMember);

    Task<KeyFileMetadata> GetUpdatedKeyFile(long? localMemberKeyId, ApiMember apiMember);

    KeyFileMetadata GetUpdatedKeyFile(long? localMemberKeyId, ApiMember apiMember,
        FileResponse newKeyFileResponse);

    Task<OverflowFileMetadata> GetUpdatedOverflowFile(long? overflowId, ApiMember apiMember);
    LocalMember GetLocalMember(long? id);

    OverflowFileMetadata GetUpdatedOverflowFile(long? overflowId, CloudMember oldCloudMember,
        ApiMember apiMemberAfterMove, FileResponse newOverflowFileResponse);
}
