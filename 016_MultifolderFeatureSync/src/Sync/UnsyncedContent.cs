/*
 * Answers two questions for the sync. Exists reports whether a root has local changes not yet
 * synced, by building a local changeset and looking for updated files or inserted entries.
 * IsR2LMoveAgainstSyncOrder reports whether a pid is known as both a local and a cloud member of
 * the main store, and it asks only when a non-main store is current.
 */
using Core.Models;
using Common.Enumerations;
using MultifolderFeature.Sync.Persistence;
using Sync.SyncEngine;
using System;
using System.Linq;

namespace MultifolderFeature.Sync.Sync
{
    public class UnsyncedContent : IUnsyncedContent
    {
        private readonly ILocalChangeset _localChangeset;
        private readonly ISyncDataStoreProvider _syncDataStoreProvider;

        public UnsyncedContent(ILocalChangeset localChangeset, ISyncDataStoreProvider syncDataStoreProvider)
        {
            _localChangeset = localChangeset;
            _syncDataStoreProvider = syncDataStoreProvider;
        }

        public bool Exists(string rootPath)
        {
            try
            {
                // Any stops at the first matching entry. An empty changeset gives false.
                return _localChangeset.Build(default, rootPath).Any(m => FileWasModified(m) || ContentWasAdded(m));
            }
            catch (System.Exception)
            {
                // Any exception counts as unsynced content, so the caller treats the root as
                // having changes.
                return true;
            }
        }

        public bool IsR2LMoveAgainstSyncOrder(string pid)
        {
            // When the main sync is running, the answer is always false.
            if (_syncDataStoreProvider.GetSyncDataStore().IsMainSync)
            {
                return false;
            }

            var localMember = _syncDataStoreProvider.GetSyncDataStoreContainer()
                .ExecuteOnMainStore(m => m.FindLocalByPid(pid));
            var cloudMember =
                _syncDataStoreProvider.GetSyncDataStoreContainer().ExecuteOnMainStore(m => m.FindCloudByPid(pid));

            // The answer is true only when the main store has both a local and a cloud member for
            // the pid.
            return localMember != null && cloudMember != null;
        }

        /// <summary>
        /// Updated directories don't count. Only updates to files do.
        /// </summary>
        private static bool FileWasModified(FileSystemEntry m) =>
            m != null && m.DbAction == DbAction.Update && m.IsFile;

        private static bool ContentWasAdded(FileSystemEntry m) => m.DbAction == DbAction.Insert;
    }
}
