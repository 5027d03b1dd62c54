namespace Core.Services;

/// <summary>
/// How many bytes the next transfer request may carry, and how long to pause before it.
/// </summary>
public class WebRequestLimitation
{
    public long RequestSize { get; set; }
    public int PauseMilliseconds { get; set; }
}
