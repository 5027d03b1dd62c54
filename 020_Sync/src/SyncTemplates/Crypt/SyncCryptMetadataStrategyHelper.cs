using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Crypt;
using Sync.Persistence.DataTransferObjects;

namespace Sync.SyncTemplates.Crypt
{
    /// <summary>
    /// Builds the records of a crypt member, its key file and its overflow file from the server
    /// state, keeping the ids of the records that already exist. Key and overflow files are taken
    /// from the server in both cases, since their names follow the member's name and parent.
    /// </summary>
    public class SyncCryptMetadataStrategyHelper : ISyncCryptMetadataStrategyHelper
    {
        private readonly ICryptMemberProvider _cryptMemberProvider;

        public SyncCryptMetadataStrategyHelper(ICryptMemberProvider cryptMemberProvider)
        {
            _cryptMemberProvider = cryptMemberProvider;
        }

        public async Task<MetadataForUpdateCryptMember> CollectMetadataForUpdate(LocalMember oldLocalMember, CloudMember oldCloudMember, ApiMember apiMember, long parentLocalMemberId)
        {
            return new MetadataForUpdateCryptMember
            {
                UpdatedLocalMember = _cryptMemberProvider.GetUpdatedLocalMember(oldLocalMember, apiMember, parentLocalMemberId),
                UpdatedCloudMember = _cryptMemberProvider.GetUpdatedCloudMember(oldCloudMember, apiMember),
                UpdatedKeyFileMetadata = await _cryptMemberProvider.GetUpdatedKeyFile(oldLocalMember?.KeyId, apiMember),
                UpdatedOverflowMetadata = await _cryptMemberProvider.GetUpdatedOverflowFile(oldLocalMember?.OverflowId, apiMember)
            };
        }

        /// <summary>
        /// Content, size and links of the member stay as stored; only its names, hashes and parent
        /// follow the server.
        /// </summary>
        public async Task<MetadataForUpdateCryptMember> CollectMetadataForR2LRenameMove(LocalMember oldLocalMember, CloudMember oldCloudMember, ApiMember apiMember, long parentLocalMemberId)
        {
            return new MetadataForUpdateCryptMember
            {
                UpdatedLocalMember = _cryptMemberProvider.GetUpdatedLocalMemberForR2LRenameMove(oldLocalMember, apiMember, parentLocalMemberId),
                UpdatedCloudMember = _cryptMemberProvider.GetUpdatedCloudMemberForR2LRenameMove(oldCloudMember, apiMember),
                UpdatedKeyFileMetadata = await _cryptMemberProvider.GetUpdatedKeyFile(oldLocalMember.KeyId, apiMember),
                UpdatedOverflowMetadata = await _cryptMemberProvider.GetUpdatedOverflowFile(oldLocalMember.OverflowId, apiMember)
            };
        }
    }
}
