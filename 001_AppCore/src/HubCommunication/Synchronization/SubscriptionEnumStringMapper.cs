/*
 * The two Map overloads cover the same three values, so mapping a subscription type to its string
 * and back gives the original value.
 */
using Hub.Common;
using Common.Enumerations;

namespace App.Core.HubCommunication.Synchronization
{
    /// <summary>
    /// Converts between subscription types and the check-state strings the UI uses; Mixed
    /// maps to "mixed".
    /// </summary>
    public class SubscriptionEnumStringMapper
    {
        public string Map(SubscriptionType subscriptionType)
        {
            switch (subscriptionType)
            {
                case SubscriptionType.Unchecked:
                    return "unchecked";
                case SubscriptionType.Checked:
                    return "checked";
                case SubscriptionType.Mixed:
                    return "mixed";
            }
            // Any other value, such as an integer cast to SubscriptionType, throws
            // ArgumentOutOfRangeException.
            throw new System.ArgumentOutOfRangeException(nameof(subscriptionType), subscriptionType, null);
        }

        public SubscriptionType Map(string subscriptionType)
        {
            switch (subscriptionType)
            {
                case "unchecked":
                    return SubscriptionType.Unchecked;
                case "checked":
                    return SubscriptionType.Checked;
                case "mixed":
                    return SubscriptionType.Mixed;
            }
            // Matching is exact and case-sensitive, so "Checked", an empty string or null all
            // throw here.
            throw new System.ArgumentOutOfRangeException(nameof(subscriptionType), subscriptionType, null);
        }
    }
}
