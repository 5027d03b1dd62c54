/*
 * Starts the release UI through the crypto-wrapped start callback and returns the started
 * process's main module file name. If that name cannot be read it returns an empty string; a
 * not-initialized error is logged and any other error is swallowed.
 */
using App.Core.HubCommunication.Security;
using Common.Logging;

namespace App.Core.HubCommunication.LifetimeManagement.ProcessManagement;

public class ReleaseUxProcessFactory : IUxProcessFactory
{
    private readonly ICrypto _crypto;
    private readonly IUxStart _uxStart;
    private readonly ILogger _logger;

    public ReleaseUxProcessFactory(ICrypto crypto, IUxStart uxStart, ILogger logger)
    {
        _crypto = crypto;
        _uxStart = uxStart;
        _logger = logger;
    }

    public async Task<string> StartModernUi(int port)
    {
        var callback = _uxStart.CreateCallback(port);
        await _crypto.WrapUxStartup(callback);
        try
        {
            return _uxStart.MainModuleFileName();
        }
        catch(ProcessNotInitialized e)
        {
            _logger.Error(e.Message, e);
        }
        catch
        {
            // ignored 
        }
        return string.Empty;
    }
}
