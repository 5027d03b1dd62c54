using System.Runtime.Serialization;
using Common.DB.Models;
using Common.Enumerations;
using Crypt;

namespace Core.Models;

/// <summary>
/// A folder's subscription as the selective-sync tree sets it, sent from the app to the sync
/// process; nodes loaded on demand carry their server member and decrypted key along.
/// </summary>
[DataContract(IsReference = true)]
public class SubscriptionInfo
{
    [DataMember] public long LocalMemberId { get; set; }
    [DataMember] public string Pid { get; set; }
    [DataMember] public string Name { get; set; }
    /// <summary>
    /// The subscription the user chose for the node.
    /// </summary>
    [DataMember] public SubscriptionType SubType { get; set; }
    /// <summary>
    /// The subscription the node's local member has now.
    /// </summary>
    [DataMember] public SubscriptionType LocalMemberSubscriptionType { get; set; }
    [DataMember] public ApiMember OnDemandApiMember { get; set; }
    [DataMember] public ContentKey PlainKey { get; set; }
    [DataMember] public SubscriptionInfo ParentSubscriptionInfo { get; set; }
}
