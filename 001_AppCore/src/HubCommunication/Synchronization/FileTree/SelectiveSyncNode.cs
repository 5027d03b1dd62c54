/*
 * A JSON-serializable node in a selective sync folder tree, holding a member's name, id, pid and
 * flags, with child nodes nested through Children. The constructor creates Children as an empty
 * list, so HasChildren and AddChild work on a new node without null checks. SubscriptionInfo,
 * HasChildren and BaseMember are marked JsonIgnore, so serialized output carries only the plain
 * fields and the nested children.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Common.DB.Models.BaseModels;
using Core.Models;
using Newtonsoft.Json;

namespace App.Core.HubCommunication.Synchronization.FileTree
{
    [DebuggerDisplay("Name = {Name}, LocalMemberId = {LocalMemberId}, SubscriptionType = {SubscriptionInfo.SubType}, HasChildren = {HasChildren}")]
    public class SelectiveSyncNode
    {
        public string Name { get; set; }
        public long LocalMemberId { get; set; }
        public bool IsFolder { get; set; }
        public string Pid { get; set; }
        public bool HasDirs { get; set; }
        public bool HasError { get; set; }
        public List<SelectiveSyncNode> Children { get; set; }
        [JsonIgnore]
        public SubscriptionInfo SubscriptionInfo { get; set; }
        [JsonIgnore]
        public bool HasChildren
        {
            get
            {
                // Any throws ArgumentNullException if a caller has replaced Children with null.
                return Children.Any();
            }
        }

        [JsonIgnore]
        public IReadonlyBaseMember BaseMember { get; set; }

        public string Path { get; set; }
        public bool IsCrypt { get; set; }

        public bool IsMultifolder { get; set; }

        public SelectiveSyncNode()
        {
            Children = new List<SelectiveSyncNode>();
        }

        /// <summary>
        /// Get a read-only list of children.
        /// </summary>
        public ReadOnlyCollection<SelectiveSyncNode> GetChildren()
        {
            // AsReadOnly wraps the live list rather than copying it, so children added later
            // through AddChild also show up in a view taken earlier.
            return Children.AsReadOnly();
        }

        /// <summary>
        /// Add a child to the list of children.
        /// </summary>
        public void AddChild(SelectiveSyncNode child)
        {
            Children.Add(child);
        }
    }
}
