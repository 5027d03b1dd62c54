using Common.DB.Models.BaseModels;
using Common.Enumerations;
using SQLite;

namespace Common.DB.Models
{
    /// <summary>
    /// A file or folder on the server as the sync database last saw it; the tree is built through
    /// ParentPid.
    /// </summary>
    public class CloudMember : BaseMember, IReadonlyCloudMember
    {
        public string ParentPid { get; set; }
        public PendingTransferState PendingTransferState { get; set; }
        public bool DeletionPending { get; set; }
        public bool L2RRenameMovePending { get; set; }

        [Ignore]
        public override bool HasParent => !string.IsNullOrEmpty(ParentPid);
    }
}
