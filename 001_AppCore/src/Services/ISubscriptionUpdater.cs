/*
 * Applies the selected subscriptions and reports success as a bool.
 */
using System.Collections.Generic;
using Core.Models;

namespace App.Core.Services;

public interface ISubscriptionUpdater
{
    bool UpdateSubscriptions(ICollection<SubscriptionInfo> selectedSubscriptionInfos);
}
