/*
 * Struct describing a crypt member's conflict rename: its id, new plain and encrypted names, and
 * names plus raw bytes for a key file and an overflow file. Equality and hashing cover all seven
 * fields. Strings compare by content, but the byte arrays compare by reference.
 */
namespace Sync.Persistence.DataTransferObjects;

public struct MetadataForRenameCryptMemberToConflict
{
    public long CryptMemberId;
    public string? NewPlainName;
    public string? NewEncryptedName;
    public string? NewKeyFileName;
    /// <summary>
    /// Byte payloads are nullable, so a rename can carry a name here without bytes.
    /// </summary>
    public byte[]? NewKeyFileBytes;
    public string? NewOverflowFileName;
    public byte[]? NewOverflowFileBytes;

    /// <summary>
    /// The byte arrays go through object.Equals, which compares array references. Two instances
    /// built from separate copies of the same key bytes are therefore unequal.
    /// </summary>
    public bool Equals(MetadataForRenameCryptMemberToConflict other)
    {
        return CryptMemberId == other.CryptMemberId 
               && NewPlainName == other.NewPlainName 
               && NewEncryptedName == other.NewEncryptedName 
               && NewKeyFileName == other.NewKeyFileName 
               && Equals(NewKeyFileBytes, other.NewKeyFileBytes) 
               && NewOverflowFileName == other.NewOverflowFileName 
               && Equals(NewOverflowFileBytes, other.NewOverflowFileBytes);
    }

    public override bool Equals(object? obj)
    {
        return obj is MetadataForRenameCryptMemberToConflict other && Equals(other);
    }

    /// <summary>
    /// The arrays contribute their reference-based hash, which stays consistent with the reference
    /// equality used in Equals. Null arrays and null strings add 0.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = CryptMemberId.GetHashCode();
            hashCode = (hashCode * 397) ^ (NewPlainName != null ? NewPlainName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (NewEncryptedName != null ? NewEncryptedName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (NewKeyFileName != null ? NewKeyFileName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (NewKeyFileBytes != null ? NewKeyFileBytes.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (NewOverflowFileName != null ? NewOverflowFileName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (NewOverflowFileBytes != null ? NewOverflowFileBytes.GetHashCode() : 0);
            return hashCode;
        }
    }

    public static bool operator ==(MetadataForRenameCryptMemberToConflict left, MetadataForRenameCryptMemberToConflict right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(MetadataForRenameCryptMemberToConflict left, MetadataForRenameCryptMemberToConflict right)
    {
        return !left.Equals(right);
    }
}
