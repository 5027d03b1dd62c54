/*
 * Builds the full local path of a stored member by walking its ParentId chain in a data store and
 * prefixing the store's sync folder path. The second overload lets the caller supply a store other
 * than the injected one.
 */
using Common.Adapter;
using Common.DB.Models;
using Sync.Persistence;
using System.Collections.Generic;

namespace Sync.Services
{
    public class LocalPathService : ILocalPathService
    {
        private readonly IPath _pathAdapter;
        private readonly ISyncDataStore _syncDataStore;

        public LocalPathService(ISyncDataStore syncDataStore, IPath pathAdapter)
        {
            _syncDataStore = syncDataStore;
            _pathAdapter = pathAdapter;
        }

        public string GetLocalPath(IReadonlyLocalMember member)
        {
            return GetFullPathIteratively(member, _syncDataStore);
        }

        public string GetLocalPath(IReadonlyLocalMember member, ISyncDataStore store)
        {
            return GetFullPathIteratively(member, store);
        }

        private string GetFullPathIteratively(IReadonlyLocalMember member, ISyncDataStore store)
        {
            if (member == null)
            {
                return string.Empty;
            }

            Stack<string> pathStack = new Stack<string>();

            // Names are pushed child-first, and the root (the member without ParentId) adds no
            // name. A parent missing from the store ends the walk early. Example: "c.txt" under
            // "b" under the root gives, top-down, the sync folder, "b", "c.txt", combined in that
            // order.
            while (member != null && member.ParentId != null)
            {
                pathStack.Push(member.Name);
                member = store.FindLocalById(member.ParentId.Value);
            }
            pathStack.Push(store.SyncFolder.SyncFolderPath);

            return _pathAdapter.Combine(pathStack.ToArray());
        }
    }
}
