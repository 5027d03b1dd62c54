using Common.DB.Models;
using Core.Crypt;

namespace Sync.Persistence;

/// <summary>
/// Maps each crypt directory id found under the local root to its member; an unknown id throws on
/// enumeration.
/// </summary>
public sealed class GetAllCryptEntriesQuery : ISyncDataQuery<IEnumerable<IReadonlyLocalMember>>
{
    public ICryptMemberAnalyzer CryptMemberAnalyzer { get; set; }

    public IEnumerable<IReadonlyLocalMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        // The result is lazy, so the lookups run only when the caller enumerates it.
        return CryptMemberAnalyzer
            .FindAllCryptDirectories(readonlyMemberGraph.GetLocalMemberRoot())
            .Select(readonlyMemberGraph.GetLocalMemberById);
    }
}
