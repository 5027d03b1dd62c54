/*
 * Turns a filesystem path into the Pid and file flag needed for sharing, by finding its luid and
 * then the stored local member.
 */
using Common.DB.Models;
using Core.Models;
using Core.Services;
using Sync.Persistence;

namespace Sync.Services
{
    public class ShareMemberProvider : IShareMemberProvider
    {
        private readonly ILuidFactory _luidFactory;
        private readonly ISyncDataStore _syncDataStore;

        public ShareMemberProvider(ILuidFactory luidFactory, ISyncDataStore syncDataStore)
        {
            _syncDataStore = syncDataStore;
            _luidFactory = luidFactory;
        }

        public ShareMember GetShareMember(string path)
        {
            var luid = _luidFactory.SafeGetLuidByPath(path);
            LocalMember localMember = _syncDataStore.FindLocalByLuid(luid);
            // A path with no matching local member gives null instead of a share member.
            if (localMember == null)
            {
                return null;
            }

            return new ShareMember() { Pid = localMember.Pid, IsFile = localMember.IsFile };
        }
    }
}
