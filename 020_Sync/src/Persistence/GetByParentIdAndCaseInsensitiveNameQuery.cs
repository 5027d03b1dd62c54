/*
 * Returns every child of the local member with ParentId whose name equals LocalName ignoring case,
 * as a list that may hold several matches. An empty LocalName throws InvalidOperationException up
 * front, and a missing parent surfaces through the graph's Id lookup.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetByParentIdAndCaseInsensitiveNameQuery : ISyncDataQuery<List<IReadonlyLocalMember>>
{
    public long ParentId { get; set; }
    public string LocalName { get; set; } = null!;
    public List<IReadonlyLocalMember> Execute(IReadonlyMemberGraph memberGraph)
    {
        if (string.IsNullOrEmpty(LocalName)) throw new InvalidOperationException("LocalName is empty.");
        var parent = memberGraph.GetLocalMemberById(ParentId);
        return memberGraph.GetChildrenOf(parent).Where(child => NamesAreEqualCaseInsensitive(child.Name)).ToList();
    }

    private bool NamesAreEqualCaseInsensitive(string childName)
    {
        // ToList walks every child, so any child with an empty name throws here, even if another
        // child already matched.
        if (string.IsNullOrEmpty(childName)) throw new ArgumentException("Name is empty.", nameof(childName));
        // The comparison is ordinal and ignores case, so Readme.TXT matches readme.txt.
        return string.Equals(childName, LocalName, StringComparison.OrdinalIgnoreCase);
    }
}
