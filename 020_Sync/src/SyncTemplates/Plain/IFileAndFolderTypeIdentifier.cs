/*
 * Declares member classification: folder type needs a LocalMember and its path, file type only the
 * member, and team-folder checks an ApiMember.
 */
using Common.DB.Models;
using Core.Sync;

namespace Sync.SyncTemplates.Plain
{
    public interface IFileAndFolderTypeIdentifier
    {
        FolderType GetFolderType(LocalMember localMember, string localPath);
        FileType GetFileType(LocalMember localMember);
        MemberType GetMemberType(IReadonlyLocalMember localMember);
        bool IsTeamFolder(ApiMember apiMember);
    }
}
