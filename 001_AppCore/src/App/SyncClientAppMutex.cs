using Common.Services.AppService;

namespace App.Core.App;

/// <summary>
/// Named system mutex keyed by the app service's mutex id. It is owned by the thread that called
/// IsAlreadyRunning, so Release must run on that thread.
/// </summary>
public class SyncClientAppMutex : ISyncClientAppMutex
{
    private readonly IAppService _appService;
    private Mutex _mutex;
    private bool _isOwned;

    public SyncClientAppMutex(IAppService appService)
    {
        _appService = appService;
    }

    public bool IsAlreadyRunning()
    {
        _mutex ??= new Mutex(false, _appService.MutexId);
        try
        {
            // A timeout of 0 makes this a non-blocking try.
            _isOwned = _mutex.WaitOne(0);
        }
        catch (AbandonedMutexException)
        {
            // The last holder ended without releasing: the mutex is ours now.
            _isOwned = true;
        }

        return !_isOwned;
    }

    public void Release()
    {
        if (!_isOwned) return;

        _mutex.ReleaseMutex();
        _mutex.Dispose();
        _mutex = null;
        _isOwned = false;
    }
}
