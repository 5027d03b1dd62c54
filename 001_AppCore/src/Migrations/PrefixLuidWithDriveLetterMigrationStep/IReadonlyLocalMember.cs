/*
 * Adds local fields to this namespace's IReadonlyBaseMember: file identity, attributes,
 * subscription type, deletion and crypt state, and the encrypted name and bytes.
 */
using Common.Enumerations;
using Common.Extensions;
using Common.Infrastructure;
using Crypt;

namespace App.Core.Migrations.PrefixLuidWithDriveLetterMigrationStep
{
    [NoIocRegistrationRequired]
    public interface IReadonlyLocalMember : IReadonlyBaseMember
    {
        string FileGuid { get; }
        /// <summary>
        /// ParentId, KeyId and OverflowId are nullable, so each may be absent.
        /// </summary>
        long? ParentId { get; }
        FileAttributes Attributes { get; }
        SubscriptionType SubscriptionType { get; }
        string Luid { get; }
        bool DeletionPending { get; }
        bool IsCrypt { get; }
        string EncryptedName { get; }
        byte[] EncryptedBytes { get; }
        long? KeyId { get; }
        long? OverflowId { get; }
        bool PermissionCheckRequired { get; }
    }
}
