using System.Runtime.Serialization;

namespace Core.API;

/// <summary>
/// One recipient entry in an invite reply that could not be invited, with the reason.
/// </summary>
[DataContract]
public class Failed
{
    [DataMember(Name = "to")] public string To { get; set; }
    [DataMember(Name = "msg")] public string Message { get; set; }
}
