namespace Common.Lifecycle
{
    /// <summary>
    /// Picks a free port within the range given by min and max.
    /// </summary>
    public interface IPortScanner
    {
        int GetFreePort(int min, int max);
    }
}
