// Stands in for CoreWCF (not served by the package registry): error handlers and the dispatch
// runtime that contract behaviors add them to.
using System.Collections.ObjectModel;
using CoreWCF.Channels;

namespace CoreWCF.Dispatcher;

/// <summary>
/// Sees every exception a service operation throws: ProvideFault may replace the fault sent to the
/// client (it starts as null), HandleError runs after the reply went out; a true stops the rest.
/// </summary>
public interface IErrorHandler
{
    void ProvideFault(Exception error, MessageVersion version, ref Message fault);
    bool HandleError(Exception error);
}

public sealed class ChannelDispatcher
{
    public Collection<IErrorHandler> ErrorHandlers { get; } = [];
}

public sealed class DispatchRuntime
{
    internal DispatchRuntime(ChannelDispatcher channelDispatcher) => ChannelDispatcher = channelDispatcher;
    public ChannelDispatcher ChannelDispatcher { get; }
}

public sealed class ClientRuntime;
