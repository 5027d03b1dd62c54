using System;
using System.IO;
using Common.DB.Models;
using Core.Utils;

namespace Sync.Persistence;

/// <summary>
/// Decides whether a path lies inside an encrypted container, preferring the member stored under
/// Luid when it exists.
/// </summary>
public class IsCryptPathQuery : ISyncDataQuery<bool>
{
    public string SearchPath { get; set; }

    public string Luid { get; set; }

    public string RootPath { get; set; }

    public bool Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        return readonlyMemberGraph.ContainsLocalMemberByLuid(Luid)
            ? readonlyMemberGraph.GetLocalMemberByLuid(Luid).IsCrypt
            : IsCryptByPath(readonlyMemberGraph);
    }

    private bool IsCryptByPath(IReadonlyMemberGraph readonlyMemberGraph)
    {
        if (string.IsNullOrEmpty(SearchPath)) return false;
        // A plain ordinal-free StartsWith prefix check; the root prefix is then cut off by length.
        if (!IsSubpathOfSyncFolderPath(RootPath)) return false;

        return FindContainerAlongPath(readonlyMemberGraph, SearchPath[RootPath.Length..]);
    }

    private bool IsSubpathOfSyncFolderPath(string rootPath)
    {
        return SearchPath.StartsWith(rootPath);
    }

    private bool FindContainerAlongPath(IReadonlyMemberGraph readonlyMemberGraph, string path)
    {
        var pathParts = SplitPath(path);
        var layer = 0;
        IReadonlyLocalMember currentNode = readonlyMemberGraph.GetLocalMemberRoot();
        var isCrypt = false;

        // Stops at the first container met on the way, so any container ancestor or the entry
        // itself makes the result true.
        while (layer < pathParts.Length && currentNode != null && !isCrypt)
            // Fetch child nodes of the current node
        {
            var children = readonlyMemberGraph.GetChildrenOf(currentNode);

            // Find the child node that matches the expected file name at this layer
            currentNode = children.FirstOrDefault(child =>
                child.Name.Equals(pathParts[layer], StringComparison.Ordinal));

            // Check for crypt
            if (currentNode != null) isCrypt = currentNode.IsContainer();

            // If no matching child node is found, terminate immediately
            // If a matching child is found, proceed to the next layer
            layer++;
        }

        // False when the path leaves the tree before any container is found.
        return isCrypt;
    }

    private static string[] SplitPath(string path)
    {
        return path
            .Split(Path.DirectorySeparatorChar)
            .Where(s => !string.IsNullOrEmpty(s))
            .ToArray();
    }
}
