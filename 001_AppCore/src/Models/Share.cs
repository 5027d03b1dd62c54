/*
 * Mutable record for a share, with derived validity and folder flags, Path-based equality and
 * shallow cloning.
 */
using System;

namespace App.Core.Models
{
    public class Share : ICloneable, IEquatable<Share>
    {
        public int?  Id { get; set; }
        public string ShareId { get; set; }
        public string Pid { get; set; }
        public string Uri { get; set; }
        public string Status { get; set; }
        public long Created  { get; set; }
        public bool HasPassword { get; set; }
        public long? TTL { get; set; }
        public string Path { get; set; }
        public long Size { get; set; }
        public long LastModified { get; set; }
        public bool IsValid => Status == "valid";
        public string Type { get; set; }
        public string Password { get; set; }
        public long? SuccessfulDownloads { get; set; }
        public string Name { get; set; }
        public long? MaxDownloads { get; set; }
        public bool Writable { get; set; }
        public string FileType { get; set; }
        /// <summary>
        /// IsFolder is true exactly when Type is null, so any non-null Type, even an empty one,
        /// makes it false.
        /// </summary>
        public bool IsFolder => Type == null;

        /// <summary>
        /// Equality and the hash both use Path alone with ordinal comparison. Two shares with
        /// different ShareId or Status but the same Path therefore count as one entry in sets and
        /// dictionaries.
        /// </summary>
        public bool Equals(Share other)
        {
            return string.Equals(Path, other.Path);
        }

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
