/*
 * Maps a local path; one overload also takes the read-only LocalMember.
 */
using Common.DB.Models;
using Common.Infrastructure;
using Common;


namespace Sync.Synchronization.SyncEngine
{
    public interface IL2RPathMapper
    {
        string Map(string localPath);
        string Map(string localPath, IReadonlyLocalMember localMember);
    }

}
