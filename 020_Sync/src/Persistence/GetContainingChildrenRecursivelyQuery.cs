/*
 * Collects every descendant of the local member with LocalMemberId, depth first, into one list
 * that leaves out the starting member.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetContainingChildrenRecursivelyQuery : ISyncDataQuery<IReadOnlyCollection<IReadonlyLocalMember>>
{
    public long LocalMemberId { get; set; }

    public IReadOnlyCollection<IReadonlyLocalMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        var localParent = readonlyMemberGraph.GetLocalMemberById(LocalMemberId);
        var children = GetChildrenRecursively(localParent, new List<IReadonlyLocalMember>(), readonlyMemberGraph);

        return children;
    }
    
    /// <summary>
    /// The same list is passed down and returned at each level. A folder's contents are added
    /// before the folder itself, so each entry comes after everything beneath it. For example,
    /// folder A holding file b yields [b, A].
    /// </summary>
    private static List<IReadonlyLocalMember> GetChildrenRecursively(IReadonlyLocalMember parent, List<IReadonlyLocalMember> entries, IReadonlyMemberGraph readonlyMemberGraph)
    {
        // Fetch child nodes of the current node
        var children = readonlyMemberGraph.GetChildrenOf(parent);

        // Iterate over each child and fetch their children recursively
        foreach (var child in children)
        {
            // Only folders are searched further; a file is just added to the list.
            if (child.IsFolder) entries = GetChildrenRecursively(child, entries, readonlyMemberGraph);

            entries.Add(child);
        }

        return entries;
    }
}
