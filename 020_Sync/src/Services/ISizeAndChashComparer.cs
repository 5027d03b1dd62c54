/*
 * Size and chash comparisons: FileChangedLocally checks local against cloud, FileChangedRemotely
 * checks api against cloud, and LocalSameAsApi checks api against local.
 */
using Common.DB.Models;

namespace Sync.Services
{
    public interface ISizeAndChashComparer
    {
        public bool FileChangedLocally(LocalMember localMember, CloudMember cloudMember);

        public bool FileChangedRemotely(ApiMember apiMember, CloudMember cloudMember);

        public bool LocalSameAsApi(ApiMember apiMember, LocalMember localMember);
    }
}
