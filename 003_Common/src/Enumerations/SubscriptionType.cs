namespace Common.Enumerations
{
    /// <summary>
    /// Mixed is a third, tri-state value for a partially subscribed selection, alongside checked
    /// and unchecked.
    /// </summary>
    public enum SubscriptionType
    {
        Unchecked = 0,
        Checked = 1,
        Mixed = 2,
        // A node that is synced as a whole, and one whose children each keep their own subscription.
        Enabled = Checked,
        OnDemand = Mixed,
        RemoteFolder = 5,
        RemoteDirectory = 6
    }
}
