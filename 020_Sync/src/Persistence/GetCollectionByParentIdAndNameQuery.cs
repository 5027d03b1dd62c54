/*
 * Returns every child of the local member with ParentId whose name matches LocalName by ordinal
 * comparison. Several children with the same name are all returned, and no match gives an empty
 * list. LocalName must be set before Execute.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetCollectionByParentIdAndNameQuery : ISyncDataQuery<IList<IReadonlyLocalMember>>
{
    public long ParentId { get; set; }
    public string LocalName { get; set; }

    public IList<IReadonlyLocalMember> Execute(IReadonlyMemberGraph memberGraph)
    {
        if (string.IsNullOrEmpty(LocalName)) throw new InvalidOperationException("LocalName is empty.");

        var parent = memberGraph.GetLocalMemberById(ParentId);
        var parentChildren = memberGraph.GetChildrenOf(parent);
        return parentChildren.Where(child => NamesAreEqualCaseSensitive(child.Name)).ToList();
    }

    private bool NamesAreEqualCaseSensitive(string childName)
    {
        // Any child with an empty name throws, which ends the whole query.
        if (string.IsNullOrEmpty(childName)) throw new ArgumentException("Name is empty.", nameof(childName));

        return string.Equals(childName, LocalName, StringComparison.Ordinal);
    }
}
