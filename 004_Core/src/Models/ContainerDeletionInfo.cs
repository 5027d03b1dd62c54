using System.Runtime.Serialization;

namespace Core.Models;

/// <summary>
/// A crypt container (or an item in one) that was never synced: its local path and whether it is
/// a folder.
/// </summary>
[DataContract]
public class ContainerDeletionInfo
{
    [DataMember] public string Path { get; set; }
    [DataMember] public bool IsFolder { get; set; }
}
