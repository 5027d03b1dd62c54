/*
 * Opens a WCF client channel from the app to the sync side and hands it to the communicator that
 * makes the actual calls. Start builds the endpoint address for the given port, sets up a basic
 * HTTP binding with message-size and timeout limits from IpcConfig, and creates the channel
 * factory and proxy. The factory is the only state kept here; Close shuts it down.
 */
using Core.IPC;
using System.ServiceModel;

namespace App.Core.IPC
{
    public class AppToSyncCommunicationClient : IAppToSyncCommunicationClient
    {
        private readonly ISyncPipeEndpointProvider _syncPipeEndpointProvider;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;

        /// <summary>
        /// Set by Start and cleared by Close, so it is null before the first Start and after each
        /// Close.
        /// </summary>
        private ChannelFactory<IAppToSyncCommunicationContract> _factory;

        public AppToSyncCommunicationClient(ISyncPipeEndpointProvider syncPipeEndpointProvider, IAppToSyncCommunicator appToSyncCommunicator)
        {
            _syncPipeEndpointProvider = syncPipeEndpointProvider;
            _appToSyncCommunicator = appToSyncCommunicator;
        }

        public void Start(int port)
        {
            var endpoint = new EndpointAddress(_syncPipeEndpointProvider.AppToSyncEndPoint(port));
			BasicHttpBinding binding = new()
			{
				MaxReceivedMessageSize = IpcConfig.MaxReceivedMessageSize,
				ReceiveTimeout = IpcConfig.ReceiveTimeout,
				SendTimeout = IpcConfig.SendTimeout,
			};

			_factory = new ChannelFactory<IAppToSyncCommunicationContract>(
                binding,
                endpoint);

            IAppToSyncCommunicationContract proxy = _factory.CreateChannel();
            // The proxy lives in the communicator; this class keeps only the factory that owns it.
            _appToSyncCommunicator.SetChannel(proxy);
        }

        public void Close()
        {
            try
            {
                _factory?.Close();
            }
            catch
            {
                // Close can throw, for example on a faulted factory, and Abort then releases it
                // without a graceful shutdown.
                _factory?.Abort();
            }
            finally
            {
                // Clearing the field turns a second Close into a no-op through the
                // null-conditional calls.
                _factory = null;
            }
        }
    }
}
