/*
 * Data contracts that DataContractJsonSerializer fills from a /dir reply, each DataMember name
 * being the JSON key. GetDirInfoResponse describes the listed directory and carries one page of
 * DirMember entries. Reading every member takes further pages at higher offsets until MemberCount
 * is reached, so 250 members at 100 a page take offsets 0, 100 and 200.
 */
using System.Runtime.Serialization;

namespace Core.API;

/// <summary>
/// Reply of /dir: the directory itself and one page of its members.
/// </summary>
[DataContract]
public class GetDirInfoResponse
{
    [DataMember(Name = "id")] public string Id { get; set; }
    [DataMember(Name = "name")] public string Name { get; set; }
    [DataMember(Name = "parent_id")] public string ParentPid { get; set; }
    [DataMember(Name = "path")] public string Path { get; set; }
    [DataMember(Name = "type")] public string Type { get; set; }
    [DataMember(Name = "size")] public long Size { get; set; }
    [DataMember(Name = "ctime")] public long CreationTime { get; set; }
    /// <summary>
    /// Kept as the raw number from the JSON; turning it into a DateTime is left to the reader.
    /// </summary>
    [DataMember(Name = "mtime")] public long ModificationTime { get; set; }
    [DataMember(Name = "readable")] public bool Readable { get; set; }
    [DataMember(Name = "writable")] public bool Writable { get; set; }
    [DataMember(Name = "mhash")] public string Mhash { get; set; }
    [DataMember(Name = "chash")] public string Chash { get; set; }
    [DataMember(Name = "nhash")] public string Nhash { get; set; }
    /// <summary>
    /// Number of members the directory holds in all, over every page.
    /// </summary>
    [DataMember(Name = "member_count")] public long MemberCount { get; set; }
    /// <summary>
    /// Holds only the page asked for, not the whole directory; a reply without this key leaves it
    /// null.
    /// </summary>
    [DataMember(Name = "members")] public DirMember[] Members { get; set; }
}

/// <summary>
/// One entry of a directory listing.
/// </summary>
[DataContract]
public class DirMember
{
    [DataMember(Name = "id")] public string Id { get; set; }
    [DataMember(Name = "name")] public string Name { get; set; }
    [DataMember(Name = "parent_id")] public string ParentPid { get; set; }
    [DataMember(Name = "path")] public string Path { get; set; }
    [DataMember(Name = "type")] public string Type { get; set; }
    [DataMember(Name = "size")] public long Size { get; set; }
    [DataMember(Name = "ctime")] public long CreationTime { get; set; }
    [DataMember(Name = "mtime")] public long ModificationTime { get; set; }
    [DataMember(Name = "readable")] public bool Readable { get; set; }
    [DataMember(Name = "writable")] public bool Writable { get; set; }
    [DataMember(Name = "mhash")] public string Mhash { get; set; }
    [DataMember(Name = "chash")] public string Chash { get; set; }
    [DataMember(Name = "nhash")] public string Nhash { get; set; }

    /// <summary>
    /// Makes an exact, case-sensitive match on the type string; any other value, null included,
    /// gives false.
    /// </summary>
    public bool TypeIsDir => Type == "dir";
}
