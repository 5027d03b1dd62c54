/*
 * Starts the UI for debugging. It builds the start callback for the port and lets the crypto
 * component run the startup through it. It then returns the provider's Electron path, resolved
 * against the app's base directory, rather than the started process's module name.
 */
using App.Core.HubCommunication.Security;
using App.Core.ProcessManagement;
using Common.Adapter;

namespace App.Core.HubCommunication.LifetimeManagement.ProcessManagement;

public class DebugUxProcessFactory : IUxProcessFactory
{
    private readonly IPath _path;
    private readonly IProcessPathProvider _processPathProvider;
    private readonly ICrypto _crypto;
    private readonly IUxStart _uiStart;

    public DebugUxProcessFactory(IPath path, IProcessPathProvider processPathProvider, ICrypto crypto, IUxStart uiStart)
    {
        _path = path;
        _processPathProvider = processPathProvider;
        _crypto = crypto;
        _uiStart = uiStart;
    }

    public async Task<string> StartModernUi(int port)
    {
        var callback = _uiStart.CreateCallback(port);
        await _crypto.WrapUxStartup(callback);
        return _path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + _processPathProvider.ElectronPath);
    }
}
