using System.Runtime.Serialization;

namespace Core.API;

/// <summary>
/// A download link as the sharelink endpoint returns it, with the fields its queries ask for.
/// Name and Path come URL-encoded in listings.
/// </summary>
[DataContract]
public class GetSharelinkResponse
{
    [DataMember(Name = "id")] public string Id { get; set; }
    [DataMember(Name = "name")] public string Name { get; set; }
    [DataMember(Name = "path")] public string Path { get; set; }
    [DataMember(Name = "pid")] public string Pid { get; set; }
    [DataMember(Name = "status")] public string Status { get; set; }
    [DataMember(Name = "type")] public string Type { get; set; }
    [DataMember(Name = "uri")] public string Uri { get; set; }
    [DataMember(Name = "created")] public long Created { get; set; }
    [DataMember(Name = "last_modified")] public long LastModified { get; set; }
    /// <summary>
    /// Downloads so far, and the limit set on creation (null: no limit).
    /// </summary>
    [DataMember(Name = "count")] public long? SuccessfulDownloads { get; set; }
    [DataMember(Name = "maxcount")] public long? MaxDownloads { get; set; }
    /// <summary>
    /// Seconds left before the link expires; -1 or null once it is no longer valid.
    /// </summary>
    [DataMember(Name = "ttl")] public double? TTL { get; set; }
    [DataMember(Name = "has_password")] public bool HasPassword { get; set; }
    [DataMember(Name = "password")] public string Password { get; set; }
    [DataMember(Name = "size")] public long Size { get; set; }
}
