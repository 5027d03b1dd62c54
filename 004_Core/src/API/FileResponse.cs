using System.Runtime.Serialization;

namespace Core.API;

/// <summary>
/// The file or folder the server reports after a write (upload, rename, move, truncate, mkdir).
/// Times are Unix seconds.
/// </summary>
[DataContract]
public class FileResponse
{
    [DataMember(Name = "id")] public string Id { get; set; }
    [DataMember(Name = "parent_id")] public string ParentId { get; set; }
    [DataMember(Name = "name")] public string Name { get; set; }
    [DataMember(Name = "path")] public string Path { get; set; }
    [DataMember(Name = "type")] public string Type { get; set; }
    [DataMember(Name = "size")] public long Size { get; set; }
    [DataMember(Name = "ctime")] public long CreationTime { get; set; }
    [DataMember(Name = "mtime")] public long ModificationTime { get; set; }
    [DataMember(Name = "mhash")] public string Mhash { get; set; }
    [DataMember(Name = "chash")] public string Chash { get; set; }
    [DataMember(Name = "nhash")] public string Nhash { get; set; }
}
