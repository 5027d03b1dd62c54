 /*
  * Value type holding four nullable facts about a local member: its pid, luid, chash and size. Its
  * equality and hashing cover all four fields, so instances can be compared directly or used as
  * dictionary or set keys.
  */
 namespace Sync.Persistence.DataTransferObjects;

public struct FileCreationData
{
    public string? Pid { get; set; }
    public string? LocalMemberLuid { get; set; }
    public string? LocalMemberChash { get; set; }
    public long? LocalMemberSize { get; set; }

    /// <summary>
    /// Strings compare by content, and the nullable size is equal only when both are null or both
    /// hold the same number.
    /// </summary>
    public bool Equals(FileCreationData other)
    {
        return Pid == other.Pid 
               && LocalMemberLuid == other.LocalMemberLuid 
               && LocalMemberChash == other.LocalMemberChash 
               && LocalMemberSize == other.LocalMemberSize;
    }

    public override bool Equals(object? obj)
    {
        return obj is FileCreationData other && Equals(other);
    }

    /// <summary>
    /// Mixes each field in by multiplying by 397 and XOR-ing. Unchecked lets the product wrap
    /// instead of throwing under checked arithmetic. Null strings and a null size each add 0.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = (Pid != null ? Pid.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (LocalMemberLuid != null ? LocalMemberLuid.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (LocalMemberChash != null ? LocalMemberChash.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ LocalMemberSize.GetHashCode();
            return hashCode;
        }
    }

    /// <summary>
    /// Both operators delegate to Equals, so they follow the same field rules.
    /// </summary>
    public static bool operator ==(FileCreationData left, FileCreationData right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(FileCreationData left, FileCreationData right)
    {
        return !left.Equals(right);
    }
}
