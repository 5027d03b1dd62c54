/*
 * Builds the outgoing channel from the sync process to the app. Start records the port, creates a
 * ChannelFactory over a BasicHttpBinding using the shared IPC size and timeout limits, and hands
 * the channel to the communicator. Close shuts the factory down and aborts it if a graceful close
 * throws.
 */
using System.ServiceModel;
using Core.IPC;

namespace Sync.IPC;
public class SyncToAppCommunicationClient : ISyncToAppCommunicationClient
{
    private readonly ISyncPipeEndpointProvider _syncPipeEndpointProvider;
    private readonly ISyncToAppCommunicator _syncToAppCommunicator;
    /// <summary>
    /// Null until Start runs and again after Close.
    /// </summary>
    private ChannelFactory<ISyncToAppCommunicationContract>? _factory;

    public SyncToAppCommunicationClient(ISyncPipeEndpointProvider syncPipeEndpointProvider,
        ISyncToAppCommunicator syncToAppCommunicator)
    {
        _syncPipeEndpointProvider = syncPipeEndpointProvider;
        _syncToAppCommunicator = syncToAppCommunicator;
    }
    /// <summary>
    /// Port from the last Start call; 0 before any call.
    /// </summary>
    public int CommunicationPort { get; private set; }

    public void Start(int port)
    {
        CommunicationPort = port;
        var enpoint = new EndpointAddress(_syncPipeEndpointProvider.SyncToAppEndPoint(port));

        var binding = new BasicHttpBinding()
        {
            MaxReceivedMessageSize = IpcConfig.MaxReceivedMessageSize,
            ReceiveTimeout = IpcConfig.ReceiveTimeout,
            SendTimeout = IpcConfig.SendTimeout,
        };

        _factory = new ChannelFactory<ISyncToAppCommunicationContract>(binding, enpoint);
        var client = _factory.CreateChannel();
        _syncToAppCommunicator.SetChannel(client);
    }

    public void StartAppToSyncClient(int port)
    {
        _syncToAppCommunicator.StartAppToSyncClient(port);
    }

    /// <summary>
    /// Abort runs only when Close throws, and the field is cleared in every case, so a repeated
    /// Close does nothing.
    /// </summary>
    public void Close()
    {
        try
        {
            _factory?.Close();
        }
        catch
        {
            _factory?.Abort();
        }
        finally
        {
            _factory = null;
        }
    }
}
