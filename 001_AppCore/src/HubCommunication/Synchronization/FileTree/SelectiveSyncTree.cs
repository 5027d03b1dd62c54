/*
 * Holds a tree's root and a flat list of every added node. The list is not linked to the
 * hierarchy, so callers link a child with AddChild on its parent and also call AddNode.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Enumerations;
using Common.DB.Models;

namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public class SelectiveSyncTree
    {
        private readonly List<SelectiveSyncNode> _nodes;
        public SelectiveSyncNode Root { get; private set; }

        public SelectiveSyncTree()
        {
            _nodes = new List<SelectiveSyncNode>();
            // Root is an empty placeholder until SetRoot replaces it.
            Root = new SelectiveSyncNode();
        }

        public ReadOnlyCollection<SelectiveSyncNode> GetAllNodes()
        {
            return _nodes.AsReadOnly();
        }

        public void AddNode(SelectiveSyncNode node)
        {
            _nodes.Add(node);
        }

        public void SetRoot(SelectiveSyncNode rootNode)
        {
            Root = rootNode;
        }
    }
}
