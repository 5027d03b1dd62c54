using System.IO;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using SQLite;

namespace Common.DB.Models
{
    /// <summary>
    /// A file or folder in the local sync folder as the sync database records it; the tree is
    /// built through ParentId.
    /// </summary>
    public class LocalMember : BaseMember, IReadonlyLocalMember
    {
        public string FileGuid { get; set; }
        public long? ParentId { get; set; }
        public FileAttributes Attributes { get; set; }
        public SubscriptionType SubscriptionType { get; set; }
        public string Luid { get; set; }
        public bool DeletionPending { get; set; }
        public bool IsCrypt { get; set; }
        public string EncryptedName { get; set; }
        public byte[] EncryptedBytes { get; set; }
        public long? KeyId { get; set; }
        public long? OverflowId { get; set; }
        public bool PermissionCheckRequired { get; set; }

        [Ignore]
        public override bool HasParent => ParentId != null;
    }
}
