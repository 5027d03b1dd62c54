using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    /// <summary>
    /// One node of the folder tree the UI shows; the lower-case names are the ones the UI reads.
    /// </summary>
    public class TreeViewNode
    {
        public string name { get; set; }
        public string checkState { get; set; }
        public bool cantBeUnchecked { get; set; }
        public bool HasError { get; set; }
        public bool HasDirs { get; set; }
        public bool? isMultifolder { get; set; }
        public List<TreeViewNode> children { get; set; }
        public long LocalMemberId { get; set; }
        public string Pid { get; set; }
    }
}
