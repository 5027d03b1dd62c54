/*
 * Narrows all crypt entries from the local snapshot repository to those flagged IsCrypt that also
 * have a non-null Luid, which counts as existing locally. The filter is lazy and runs only when
 * the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Core.DB;

namespace App.Core.Crypt;

public class LocalCryptEntryProvider : ILocalCryptEntryProvider
{
    private readonly ILocalSnapshotRepository _localSnapshotRepository;
    public LocalCryptEntryProvider(ILocalSnapshotRepository localSnapshotRepository)
    {
        _localSnapshotRepository = localSnapshotRepository;
    }
    public IEnumerable<IReadonlyLocalMember> GetLocalCryptEntries()
    {
        return _localSnapshotRepository.GetAllCryptEntries().Where(IsLocalCryptEntry);
    }
    private bool IsLocalCryptEntry(IReadonlyLocalMember localMember)
    {
        return localMember.IsCrypt && IsLocallyExisting(localMember);
    }

    private static bool IsLocallyExisting(IReadonlyLocalMember localMember)
    {
        return localMember.Luid != null;
    }
}
