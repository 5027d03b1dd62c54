/*
 * Finds the local members whose Chash is null or empty and returns each one together with all of
 * its ancestors. The HashSet keeps an ancestor shared by several such members only once, and the
 * order of the list is not set by this code.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetModifiedTreeBranchesQuery : ISyncDataQuery<List<LocalMember>>
{
    public List<LocalMember> Execute(IReadonlyMemberGraph memberGraph)
    {
        var results = new HashSet<LocalMember>();
        var modifiedNodes = GetModifiedNodes(memberGraph);

        foreach (var modifiedNode in modifiedNodes) AddBranchNodes(memberGraph, modifiedNode, results);

        return results.ToList();
    }

    private static IEnumerable<LocalMember> GetModifiedNodes(IReadonlyMemberGraph memberGraph)
    {
        var allNodes = memberGraph.GetLocalMembers();
        return allNodes.Where(node => string.IsNullOrEmpty(node.Chash));
    }

    private static void AddBranchNodes(IReadonlyMemberGraph memberGraph, LocalMember modifiedNode,
        HashSet<LocalMember> results)
    {
        foreach (var branchNode in GetAllBranchNodes(memberGraph, modifiedNode)) results.Add(branchNode);
    }

    /// <summary>
    /// Yields the node, then moves up one parent at a time until it reaches a node with no
    /// ParentId. For example, file f in folder F under root R yields f, F, R.
    /// </summary>
    private static IEnumerable<LocalMember> GetAllBranchNodes(IReadonlyMemberGraph memberGraph, LocalMember node)
    {
        yield return node;

        while (node.ParentId != null)
        {
            node = memberGraph.GetParentOf(node);
            yield return node;
        }
    }
}
