using Common.DB.Models.BaseModels;
using Common.Enumerations;

namespace Common.DB.Models
{
    /// <summary>
    /// The selective-sync state of a local folder: SubType is in force, NewSubType is what the user
    /// chose and the next sync run applies.
    /// </summary>
    public class Subscription : BasePidModel
    {
        public SubscriptionType SubType { get; set; }
        public SubscriptionType NewSubType { get; set; }
        public long LocalMemberId { get; set; }
    }
}
