using Common.DB.Models;
using Core.Crypt;

namespace Sync.Persistence;

/// <summary>
/// The local members the analyzer counts as crypt entries, the same rows that
/// LocalSnapshotRepository.GetAllCryptEntries selects.
/// </summary>
public sealed class GetAllCryptEntriesQuery : ISyncDataQuery<IEnumerable<IReadonlyLocalMember>>
{
    public ICryptMemberAnalyzer CryptMemberAnalyzer { get; set; }

    public IEnumerable<IReadonlyLocalMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        // The result is lazy, so the lookups run only when the caller enumerates it.
        return readonlyMemberGraph.GetLocalMembers().Where(CryptMemberAnalyzer.IsCryptMember);
    }
}
