/*
 * Removes crypt-related records from the sync database and the crypt container repository. Clean
 * hands InitiateClean to the sync database's RunInTransaction. InitiateClean first invalidates the
 * change hashes of the container members recursively, then deletes the crypt local members and
 * their matching cloud members, and finally deletes every container repository entry.
 */
using Common.DB.Models;
using Core.DB;
using System.Linq;
using Core.Utils;

namespace App.Core.Crypt
{
    public class CryptEntrySyncDbCleaner : ICryptEntrySyncDbCleaner
    {
        private readonly ICryptContainerRepository _cryptContainerRepository;
        private readonly ISyncDbContext _syncDbContext;

        public CryptEntrySyncDbCleaner(ICryptContainerRepository cryptContainerRepository,
            ISyncDbContext syncDbContext)
        {
            _cryptContainerRepository = cryptContainerRepository;
            _syncDbContext = syncDbContext;
        }

        public void Clean()
        {
            _syncDbContext.RunInTransaction(InitiateClean);
        }

        public void InitiateClean()
        {
            // Hashes are invalidated first because that step reads the crypt local members that
            // the next step deletes. After the deletion they could no longer be found.
            InvalidateAllContainerCHashes();
            DeleteAllCryptEntriesFromSyncDb();
            DeleteAllCryptEntriesFromContainerRepository();
        }

        public void DeleteAllCryptEntriesFromSyncDb()
        {
            DeleteFromSyncDb(_syncDbContext.GetAllCryptLocalMember());
        }

        public void DeleteAllCryptEntriesFromContainerRepository()
        {
            // The Luids are collected into a list before the delete call, so the delete does not
            // run while the repository query is still being enumerated.
            var containers = _cryptContainerRepository.GetAll().Select(m => m.Luid).ToList();
            _cryptContainerRepository.DeleteByLuids(containers);
        }

        /// <summary>
        /// The members are materialized once, so the Id list and the Pid list come from the same
        /// snapshot. Local rows are removed by Id and cloud rows by Pid.
        /// </summary>
        private void DeleteFromSyncDb(System.Collections.Generic.IEnumerable<Common.DB.Models.BaseModels.BaseMember> baseMembers)
        {
            var list = baseMembers.ToList();
            var ids = list.Select(m => m.Id).ToList();
            var pids = list.Select(m => m.Pid).ToList();

            _syncDbContext.DeleteFromLocalMemberByIds(ids);
            _syncDbContext.DeleteFromCloudMemberByPids(pids);
        }

        public void InvalidateAllContainerCHashes()
        {
            var allLocalMembersOfCryptContainer = _syncDbContext.GetAllCryptLocalMember().Where(member => member.IsContainer()).ToList();

            InvalidateCHashes(allLocalMembersOfCryptContainer);
        }

        private void InvalidateCHashes(System.Collections.Generic.List<LocalMember> containers)
        {
            _syncDbContext.InvalidateChashesRecursivelyInLocalMember(containers);
        }
    }
}
