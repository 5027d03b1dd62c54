/*
 * Finds the one child of the local member with ParentId whose name equals LocalName, compared
 * ordinally so that case matters. LocalName must be set before Execute. It returns null when no
 * child matches and throws when two children match.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetByParentIdAndNameQuery : ISyncDataQuery<IReadonlyLocalMember>
{
    public long ParentId { get; set; }
    public string LocalName { get; set; }

    public IReadonlyLocalMember Execute(IReadonlyMemberGraph memberGraph)
    {
        if (string.IsNullOrEmpty(LocalName)) throw new InvalidOperationException("LocalName is empty.");

        var parent = memberGraph.GetLocalMemberById(ParentId);
        var parentChildren = memberGraph.GetChildrenOf(parent);
        return parentChildren.SingleOrDefault(child => NamesAreEqualCaseSensitive(child.Name));
    }

    private bool NamesAreEqualCaseSensitive(string childName)
    {
        // A child with an empty name throws instead of being skipped, which ends the whole search.
        if (string.IsNullOrEmpty(childName)) throw new ArgumentException("Name is empty.", nameof(childName));

        return string.Equals(childName, LocalName, StringComparison.Ordinal);
    }
}
