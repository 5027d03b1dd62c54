/*
 * Checks a local member for L2R name conflicts: with unchecked members, same-name siblings, crypt
 * names, and multifolders.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;

namespace Sync.SyncEngine;

public interface IL2RConflictAnalyzer
{
    bool HasMemberNameConflictsWithUncheckedMember(LocalMember localMember);

    bool HasMemberSiblingWithSameName(IReadonlyLocalMember localMember);
    
    bool CryptNameConflict(IReadonlyLocalMember localMember);

    bool HasMemberNameConflictWithMultifolder(IReadonlyLocalMember localMember);
}
