using System.Runtime.Serialization;
using Common.DB.Models;
using Common.Enumerations;
using Core.Models;

namespace Core.IPC;

/// <summary>
/// Outcome of mapping a local path to its server path; ApiPath is set only when Succeeded.
/// </summary>
[DataContract]
public class L2RPathMappingResult
{
    [DataMember] public string ApiPath { get; set; }
    [DataMember] public bool Succeeded { get; set; }
    [DataMember] public string ErrorMessage { get; set; }
}

/// <summary>
/// A local member id the sync data store found; Id is meaningful only when Succeeded.
/// </summary>
[DataContract]
public class SyncDataStoreIdRequestResponse
{
    [DataMember] public long Id { get; set; }
    [DataMember] public bool Succeeded { get; set; }
}

[DataContract]
public class SyncDataStoreLocalChildrenByIdRequestResponse
{
    [DataMember] public List<LocalMember> Members { get; set; }
}

/// <summary>
/// LocalMember is null when the store holds no member with that id.
/// </summary>
[DataContract]
public class SyncDataStoreLocalMemberByIdRequestResponse
{
    [DataMember] public LocalMember LocalMember { get; set; }
}

/// <summary>
/// LocalMember is null when the store holds no member with that pid.
/// </summary>
[DataContract]
public class SyncDataStoreLocalMemberByPidRequestResponse
{
    [DataMember] public LocalMember LocalMember { get; set; }
}

/// <summary>
/// The main store's local root.
/// </summary>
[DataContract]
public class SyncDataStoreLocalRootRequestResponse
{
    public SyncDataStoreLocalRootRequestResponse(long id, string pid, SubscriptionType subscriptionType, string name)
    {
        Id = id;
        Pid = pid;
        SubscriptionType = subscriptionType;
        Name = name;
    }

    [DataMember] public long Id { get; set; }
    [DataMember] public string Pid { get; set; }
    [DataMember] public SubscriptionType SubscriptionType { get; set; }
    [DataMember] public string Name { get; set; }
}

[DataContract]
public class SyncDataStoreLocalChildrenWithPathByIdRequestResponse
{
    public SyncDataStoreLocalChildrenWithPathByIdRequestResponse(List<LocalMemberWithPath> members)
    {
        Members = members;
    }

    [DataMember] public List<LocalMemberWithPath> Members { get; set; }
}
