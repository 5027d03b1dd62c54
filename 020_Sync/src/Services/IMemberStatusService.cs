/*
 * Status checks over members: whether a local member is not downloaded or should be downloaded,
 * whether two members are identical by content metadata, whether a cloud member has deletion
 * pending, and whether a member is unchecked, judged by parent id, folder flag and local name.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;

namespace Sync.Services;

public interface IMemberStatusService
{
    bool MemberIsNotDownloaded(LocalMember localMember);
    bool MemberShouldBeDownloaded(LocalMember localMember, CloudMember cloudMember);
    bool FilesIdenticalByContentMetadata(BaseMember member1, BaseMember member2);
    bool IsDeletionPending(CloudMember cloudMember);
    bool IsUncheckedMember(LocalMember localMemberByPid, long? parentLocalMemberId, bool isFolder, string localName);
}
