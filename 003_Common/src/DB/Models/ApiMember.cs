using Common.DB.Models.BaseModels;
using SQLite;

namespace Common.DB.Models
{
    /// <summary>
    /// A file or folder as the server reports it now, with the local name and path it maps to and,
    /// for crypt items, the key and overflow files fetched with it. Never stored.
    /// </summary>
    public class ApiMember : BaseMember, IReadonlyApiMember
    {
        public string ParentPid { get; set; }
        public string Path { get; set; }
        public string LocalName { get; set; }
        public string LocalPath { get; set; }
        public byte[] OverflowFile { get; set; }
        public byte[] KeyFile { get; set; }
        public bool FetchedChildrenInSyncPass1 { get; set; }

        [Ignore]
        public override bool HasParent => !string.IsNullOrEmpty(ParentPid);
    }
}
