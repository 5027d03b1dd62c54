namespace Common.Adapter;

// This exists to make Unit Testing possible
public class ManualResetEventSlimFactory : IManualResetEventSlimFactory
{
    /// <summary>
    /// Each call creates a separate event that the caller must dispose.
    /// </summary>
    public IManualResetEventSlim Create(bool initialState)
    {
        return new ManualResetEventSlimAdapter(initialState);
    }
}
