/*
 * Opens a duplex WCF channel over named pipes to the endpoint named in the updater settings. The
 * injected callback, wrapped in an InstanceContext, receives the calls the service makes back.
 * Each GetChannel call builds a new channel factory and a new channel.
 */
using System;
using System.ServiceModel;
using Updater.Common.Services;

namespace Updater.App.Factories
{
    public class PipeFactory : IPipeFactory
    {
        private readonly IUpdaterCallback _updaterCallback;
        private readonly IUpdaterSettings _updaterSettings;

        public PipeFactory(IUpdaterCallback updaterCallback,
            IUpdaterSettings updaterSettings)
        {
            _updaterCallback = updaterCallback;
            _updaterSettings = updaterSettings;
        }

        public IUpdateServiceExecuter GetChannel()
        {
            var endPointAdress = new EndpointAddress(_updaterSettings.EndPoint);

            var channelFactory = new DuplexChannelFactory<IUpdateServiceExecuter>(
                new InstanceContext(_updaterCallback),
                new NetNamedPipeBinding(),
                endPointAdress);

            // TimeSpan(0, 12, 0) is twelve minutes, and it is set before CreateChannel so that the
            // created channel uses it.
            channelFactory.Endpoint.Binding.SendTimeout = new TimeSpan(0, 12, 0);

            return channelFactory.CreateChannel();
        }
    }
}
