using System.Runtime.Serialization;
using Common.DB.Models;

namespace Core.Models;

/// <summary>
/// A local member together with its local path.
/// </summary>
[DataContract]
public class LocalMemberWithPath
{
    public LocalMemberWithPath(LocalMember member, string path)
    {
        Member = member;
        Path = path;
    }

    [DataMember] public LocalMember Member { get; set; }
    [DataMember] public string Path { get; set; }
}
