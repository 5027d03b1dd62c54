/*
 * Read-only view of an API member: parent id, path, local name and path, overflow and key file
 * bytes, and a sync-pass flag.
 */
using Common.Infrastructure;
using Common.DB.Models.BaseModels;

namespace Common.DB.Models
{
    [NoIocRegistrationRequired]
    public interface IReadonlyApiMember : IReadonlyBaseMember
    {
        string ParentPid { get; }
        string Path { get; }
        string LocalName { get; }
        string LocalPath { get; }
        byte[] OverflowFile { get; }
        byte[] KeyFile { get; }
        bool FetchedChildrenInSyncPass1 { get; }
    }
}
