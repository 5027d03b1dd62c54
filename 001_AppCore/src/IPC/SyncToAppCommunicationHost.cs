/*
 * Runs a local web host on a given port through which the sync process calls into the app. Start
 * builds and launches the host, and Stop shuts it down and forgets it.
 */
using App.Core.Services;
using Microsoft.AspNetCore.Builder;

namespace App.Core.IPC;

public class SyncToAppCommunicationHost : ISyncToAppCommunicationHost
{
    private readonly IWebApplicationHostFactory _webApplicationHostFactory;
    private WebApplication _app;

    public int CommunicationPort { get; private set; }

    public SyncToAppCommunicationHost
        (IWebApplicationHostFactory webApplicationHostFactory)
    {
        _webApplicationHostFactory = webApplicationHostFactory;
    }

    public void Start(int port)
    {
        CommunicationPort = port;
        _app = _webApplicationHostFactory.CreateSyncToAppHost(CommunicationPort);
        // Not awaited: Start returns while the host keeps running on localhost.
        _app.RunAsync($"http://localhost:{CommunicationPort}/");
    }

    public void Stop()
    {
        try
        {
            // StopAsync is not awaited, so the catch sees only exceptions thrown before the
            // returned task.
            _app?.StopAsync();
        }
        catch
        {
            _app?.DisposeAsync();
        }
        finally
        {
            // Clearing the host makes repeated Stop calls no-ops and lets a later Start create a
            // fresh host.
            _app = null;
        }
    }
}
