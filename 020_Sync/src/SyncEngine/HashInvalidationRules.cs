/*
 * Clears a member's stored hash fields (Nhash, Mhash, Chash) to null, choosing the fields by the
 * kind of change reported for the member or for one of its children. Events about a child all go
 * through ChildChangedInARelevantWayFor, which clears Mhash and Chash on the parent. Rules aimed
 * at a parent first call EnsureIsFolder, so passing a file throws before any field is touched.
 */
using System;
using Common.DB.Models;
using Common.DB.Models.BaseModels;

namespace Sync.SyncEngine
{
    public class HashInvalidationRules : IHashInvalidationRules
    {
        public void Renamed(BaseMember changedMember)
        {
            // Chash is kept, so a rename alone does not mark the content as changed.
            changedMember.Nhash = null;
            changedMember.Mhash = null;
        }

        public void ChildRenamedOf(BaseMember parentOfChangedMember)
        {
            ChildChangedInARelevantWayFor(parentOfChangedMember);
        }

        public void Moved(BaseMember movedMember)
        {
            // Only Mhash is cleared; Nhash and Chash survive a move.
            movedMember.Mhash = null;
        }

        public void MtimeChanged(BaseMember changedMember)
        {
            changedMember.Mhash = null;
        }

        public void ChildContentChangedOf(BaseMember parentOfChangedMember)
        {
            EnsureIsFolder(parentOfChangedMember);
            // Unlike a child being created, deleted or renamed, a change to a child's content
            // leaves the parent's Mhash in place.
            parentOfChangedMember.Chash = null;
        }

        public void Modified(BaseMember changedMember)
        {
            // Clears Mhash, then Chash; Nhash is kept because the name did not change.
            MtimeChanged(changedMember);
            ContentChanged(changedMember);
        }

        public void ChildCreatedIn(BaseMember parentOfNewElement)
        {
            ChildChangedInARelevantWayFor(parentOfNewElement);
        }

        public void ChildDeletedFrom(BaseMember parentOfDeletedElement)
        {
            ChildChangedInARelevantWayFor(parentOfDeletedElement);
        }

        public void InvalidateBeforeAddingChildren(BaseMember changedElement)
        {
            // Going through ChildCreatedIn means the folder check also applies here.
            ChildCreatedIn(changedElement);
        }

        public void InvalidateAllHashes(BaseMember member)
        {
            member.Nhash = null;
            member.Mhash = null;
            member.Chash = null;
        }

        public void ResetChashToPreventSyncLoop(BaseMember changedMember)
        {
            changedMember.Chash = null;
        }
        
        public void InvalidateBeforeDownload(LocalMember localMember)
        {
           localMember.Chash = null;
        }

        private static void ContentChanged(BaseMember changedMember)
        {
            changedMember.Chash = null;
        }

        private static void ChildChangedInARelevantWayFor(BaseMember parentOfChangedMember)
        {
            EnsureIsFolder(parentOfChangedMember);

            parentOfChangedMember.Mhash = null;
            parentOfChangedMember.Chash = null;
        }

        private static void EnsureIsFolder(BaseMember parentOfChangedMember)
        {
            // The check runs before any assignment, so a file passed by mistake keeps all its
            // hashes.
            if (parentOfChangedMember.IsFile)
            {
                throw new ArgumentException("Critical error! Parameter 'parentOfChangedMember' cannot be a file!");
            }
        }
    }
}
