namespace Common.Enumerations
{
    /// <summary>
    /// Direction of a change in whether something can be synced.
    /// </summary>
    public enum SyncableStateChange
    {
        ToSyncable,
        ToUnsyncable
    }
}
