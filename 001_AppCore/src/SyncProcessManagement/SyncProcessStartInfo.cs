/*
 * Holds the executable name, account id and port for starting a sync process, and compares and
 * hashes by all three, so copies with matching fields are equal.
 */
namespace App.Core.SyncProcessManagement
{
    public struct SyncProcessStartInfo
    {
        public string ExecutableName { get; set; }

        public string AccountId { get; set; }

        public int CommunicationPort { get; set; }

        public bool Equals(SyncProcessStartInfo other)
        {
            // Strings compare by exact ordinal content, and two null names or ids count as equal.
            return ExecutableName == other.ExecutableName && AccountId == other.AccountId && CommunicationPort == other.CommunicationPort;
        }

        public override bool Equals(object obj)
        {
            if(obj is SyncProcessStartInfo startInfo)
            {
                return Equals(startInfo);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Overflow from multiplying by 397 wraps rather than throwing, even in a checked
            // build.
            unchecked
            {
                // Null strings hash to 0, in line with Equals treating two nulls as equal.
                var hashCode = (ExecutableName != null ? ExecutableName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (AccountId != null ? AccountId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ CommunicationPort.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(SyncProcessStartInfo left, SyncProcessStartInfo right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(SyncProcessStartInfo left, SyncProcessStartInfo right)
        {
            return !(left == right);
        }
    }
}
