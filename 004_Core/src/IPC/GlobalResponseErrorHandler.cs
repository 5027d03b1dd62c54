using Common.Logging;
using CoreWCF;
using CoreWCF.Channels;
using CoreWCF.Dispatcher;

namespace Core.IPC;

/// <summary>
/// Logs every exception an IPC service operation throws and answers the caller with a fault that
/// carries the exception's message, so the other process sees why its call failed.
/// </summary>
public class GlobalResponseErrorHandler : IErrorHandler
{
    private readonly ILogger _logger;

    public GlobalResponseErrorHandler(ILogger logger)
    {
        _logger = logger;
    }

    public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
    {
        // A fault the service threw on purpose goes out as it is.
        var messageFault = error is FaultException faultException
            ? faultException.CreateMessageFault()
            : MessageFault.CreateFault(new FaultCode("Receiver"), error.Message);
        fault = Message.CreateMessage(version, messageFault, null);
    }

    public bool HandleError(Exception error)
    {
        _logger.Error("IPC call failed", error);
        return true;
    }
}
