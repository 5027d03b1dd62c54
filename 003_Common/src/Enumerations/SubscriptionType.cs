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
        Enabled = 3,
        OnDemand = 4,
        RemoteFolder = 5,
        RemoteDirectory = 6
    }
}
