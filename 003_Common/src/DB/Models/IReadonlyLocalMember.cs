using Common.Infrastructure;
using System.IO;
using Common.DB.Models.BaseModels;
using Common.Enumerations;

namespace Common.DB.Models
{
    /// <summary>
    /// Read-only view of a local member.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface IReadonlyLocalMember : IReadonlyBaseMember
    {
        string FileGuid { get; }
        /// <summary>
        /// Null when the member has no parent.
        /// </summary>
        long? ParentId { get; }
        /// <summary>
        /// File system attributes of the member.
        /// </summary>
        FileAttributes Attributes { get; }
        SubscriptionType SubscriptionType { get; }
        string Luid { get; }
        bool DeletionPending { get; }
        
        /// <summary>
        /// Flag to indicate that this blob encrypted.  Used in conjunction with <see cref="KeyId"/>
        /// to indicate whether a blob needs to be encrypted/decrypted with the correct key.
        /// </summary>
        bool IsCrypt { get; }
        
        /// <summary>
        /// Name used when IsCrypt is set.
        /// </summary>
        string EncryptedName { get; }

        /// <summary>
        /// Raw encrypted payload.
        /// </summary>
        byte[] EncryptedBytes { get; }
        
        /// <summary>
        /// This is a foreign key that references the CryptoKey table.
        /// </summary>
        /// <seealso cref="ICrypto"/>
        long? KeyId { get; }
                
        /// <summary>
        /// Null when no overflow record is linked.
        /// </summary>
        long? OverflowId { get; }
        /// <summary>
        /// Set when permissions must be checked again.
        /// </summary>
        bool PermissionCheckRequired { get; }
    }
}
