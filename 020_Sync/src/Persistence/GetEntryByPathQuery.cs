using System.IO;
using Common.DB.Models;
using Core.Services;

namespace Sync.Persistence;

/// <summary>
/// Resolves an absolute path under RootPath to a local member by walking the tree one name at a
/// time from the local root.
/// </summary>
public class GetEntryByPathQuery : ISyncDataQuery<IReadonlyLocalMember>
{
    private readonly IPathComparisonService _pathComparisonService;

    public GetEntryByPathQuery(IPathComparisonService pathComparisonService)
    {
        _pathComparisonService = pathComparisonService;
    }

    public string SearchedPath { get; set; }

    public string RootPath { get; set; }

    public IReadonlyLocalMember Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        return SearchMemberByPath(readonlyMemberGraph);
    }

    private IReadonlyLocalMember SearchMemberByPath(IReadonlyMemberGraph readonlyMemberGraph)
    {
        // Paths outside RootPath give null without touching the graph.
        if (!_pathComparisonService.IsSubPath(RootPath, SearchedPath)) return null;

        var root = readonlyMemberGraph.GetLocalMemberRoot();
        // Cuts off the root prefix by length, so RootPath must be the exact leading text of
        // SearchedPath.
        var pathParts = SplitPath(SearchedPath, RootPath.Length);
        var matchedMember = SearchAlongThePathIterative(readonlyMemberGraph, root, pathParts);
        return matchedMember;
    }

    private static IReadonlyLocalMember SearchAlongThePathIterative(IReadonlyMemberGraph readonlyMemberGraph,
        IReadonlyLocalMember root, string[] pathParts)
    {
        var layer = 0;
        var currentNode = root;

        // Stops early once a layer has no match; currentNode is then null and null is returned.
        while (layer < pathParts.Length && currentNode != null)
            // Fetch child nodes of the current node
        {
            var children = readonlyMemberGraph.GetChildrenOf(currentNode);

            // Find the child node that matches the expected file name at this layer
            currentNode = children.FirstOrDefault(child => child.Name.Equals(pathParts[layer], StringComparison.Ordinal));

            // If no matching child node is found, terminate immediately
            // If a matching child is found, proceed to the next layer
            layer++;
        }

        // When the path equals the root, pathParts is empty and the root itself is returned.
        return currentNode;
    }

    private string[] SplitPath(string path, int rootPathLength)
    {
        // Empty segments are dropped, so doubled or trailing separators do not add layers.
        return path
            .Substring(rootPathLength).Split(Path.DirectorySeparatorChar)
            .Where(str => !string.IsNullOrEmpty(str))
            .ToArray();
    }
}
