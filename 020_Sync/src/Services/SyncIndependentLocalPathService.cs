/*
 * Builds the full local path of a member from the local snapshot repository, without a sync data
 * store. It walks the ParentId chain from the given id. It then prefixes the multifolder path
 * registered for the top member's Luid, or the sync folder path when none is registered.
 */
using System.Collections.Generic;
using Common.Adapter;
using Common.DB.Models;
using Core.DB;
using Core.Sync;
using Sync.MultifolderInterfaces;

namespace Sync.Services
{
    public class SyncIndependentLocalPathService : ISyncIndependentLocalPathService
    {
        private readonly IPath _pathAdapter;
        private readonly ILocalSnapshotRepository _localSnapshotRepository;
        private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
        private readonly ISyncFolder _syncFolder;

        public SyncIndependentLocalPathService(IPath pathAdapter, ILocalSnapshotRepository localSnapshotRepository,
            IMultifolderFeatureSyncContext multifolderFeatureSyncContext, ISyncFolder syncFolder)
        {
            _pathAdapter = pathAdapter;
            _localSnapshotRepository = localSnapshotRepository;
            _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
            _syncFolder = syncFolder;
        }

        public string GetLocalPath(long? id)
        {
            // A null id, or an id not found in the repository, yields an empty string.
            if (id == null)
            {
                return string.Empty;
            }

            return GetFullPathIteratively(id.Value);
        }

        private string GetFullPathIteratively(long id)
        {
            LocalMember member = _localSnapshotRepository.GetById(id);
            if (member == null)
            {
                return string.Empty;
            }

            Stack<string> pathStack = new Stack<string>();

            // Names are pushed child-first. The top member without ParentId adds no name of its
            // own and supplies the Luid for the prefix.
            while (member != null && member.ParentId != null)
            {
                pathStack.Push(member.Name);
                member = _localSnapshotRepository.GetById(member.ParentId.Value);
            }

            // A non-empty multifolder path for that Luid takes precedence over the sync folder
            // path, so members under a multifolder root resolve beneath that root's location.
            string path = _multifolderFeatureSyncContext.PathFromLuid(member.Luid);
            if (!string.IsNullOrEmpty(path))
            {
                pathStack.Push(path);
            }
            else
            {
                pathStack.Push(_syncFolder.SyncFolderPath);
            }

            return _pathAdapter.Combine(pathStack.ToArray());
        }
    }
}
