namespace App.Core.App;

/// <summary>
/// Allows one running app per user: the first caller of IsAlreadyRunning holds the mutex until Release.
/// </summary>
public interface ISyncClientAppMutex
{
    bool IsAlreadyRunning();

    void Release();
}
