using System.ServiceModel;
using Common.Logging;

namespace Core.IPC;

/// <summary>
/// Runs a call on the pipe to the other process. A broken connection (communication error,
/// timeout, closed channel) starts the recovery of the pipe; every failure reaches the caller as
/// an IpcCommunicationException. A fault the other side answered with starts no recovery: the
/// pipe works.
/// </summary>
public class WcfPipeConnectionErrorHandler : IWcfPipeConnectionErrorHandler
{
    private readonly IWcfPipeRecoveryHandler _recoveryHandler;
    private readonly ILogger _logger;

    public WcfPipeConnectionErrorHandler(IWcfPipeRecoveryHandler recoveryHandler, ILogger logger)
    {
        _recoveryHandler = recoveryHandler;
        _logger = logger;
    }

    public void Wrap(Action action) => Wrap(() =>
    {
        action();
        return true;
    });

    public T Wrap<T>(Func<T> func)
    {
        try
        {
            return func();
        }
        catch (FaultException e)
        {
            throw new IpcCommunicationException("The other process failed to run the call: " + e.Message, e);
        }
        catch (Exception e) when (e is CommunicationException or TimeoutException or ObjectDisposedException)
        {
            _logger.Warn("IPC connection lost, recovering", e);
            _recoveryHandler.Recover();
            throw new IpcCommunicationException("The pipe to the other process is broken", e);
        }
    }
}
