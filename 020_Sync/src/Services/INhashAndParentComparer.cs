/*
 * Nhash and parent comparisons: ChangedLocally checks local against cloud, ChangedRemotely checks
 * api against cloud, and RemoteIsSameAsLocal checks api against local, each returning a bool.
 */
using Common.DB.Models;

namespace Sync.Services
{
    public interface INhashAndParentComparer
    {
        public bool ChangedLocally(LocalMember localMemberParent, LocalMember localMember,
            CloudMember cloudMember);

        public bool ChangedRemotely(ApiMember apiMember, CloudMember cloudMember);

        public bool RemoteIsSameAsLocal(LocalMember localMemberParent, LocalMember localMember,
            ApiMember apiMember);
    }
}
