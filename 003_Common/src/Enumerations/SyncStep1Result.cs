namespace Common.Enumerations
{
    /// <summary>
    /// Step-one verdict: continue, skip the step, or delete locally after recursion.
    /// </summary>
    public enum SyncStep1Result : int
    {
        Continue = 0,
        SkipStep = 1,
        DeleteMemberLocallyAfterRecursion = 2
    }
}
