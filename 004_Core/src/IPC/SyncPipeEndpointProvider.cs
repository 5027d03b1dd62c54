/*
 * Builds the localhost HTTP endpoint URI for the sync pipe from a port and the application name;
 * both directions yield the same URI for a given port.
 */
using Common.Services.AppService;

namespace Core.IPC;

public class SyncPipeEndpointProvider : ISyncPipeEndpointProvider
{
    private readonly IAppService _appService;

    public SyncPipeEndpointProvider(IAppService appService)
    {
        _appService = appService;
    }

    public Uri SyncToAppEndPoint(int port)
    {
        return new Uri($"http://localhost:{port}/{_appService.AppName}SyncWCFPipe");
    }

    /// <inheritdoc />
    public Uri AppToSyncEndPoint(int port)
    {
        return new Uri($"http://localhost:{port}/{_appService.AppName}SyncWCFPipe");
    }
}
