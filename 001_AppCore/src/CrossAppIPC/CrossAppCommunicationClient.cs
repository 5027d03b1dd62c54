/*
 * Client side of cross-app calls. PrepareChannel builds a proxy to the host endpoint for this
 * app's name, and each Try* method forwards one request through it. PrepareChannel must run first;
 * otherwise every Try* method throws InvalidOperationException before making any call. Failures of
 * the remote call itself are logged at Info level and swallowed, so callers get neither a result
 * nor an error.
 */
using Common.Logging;
using Common.Services.AppService;
using System;
using WCFClient;

namespace App.Core.CrossAppIPC
{
    public class CrossAppCommunicationClient : ICrossAppCommunicationClient
    {
        private readonly string _appName;
        private readonly ILogger _logger;
        private readonly IUrlProvider _urlProvider;
        private readonly ICrossAppHostChannelFactory _factory;

        private ICrossAppHost _host;

        public CrossAppCommunicationClient(IUrlProvider urlProvider, ILogger logger, IAppService appService, ICrossAppHostChannelFactory factory)
        {
            _urlProvider = urlProvider;
            _logger = logger;
            _factory = factory;

            _appName = appService.AppName;
        }

        public void PrepareChannel()
        {
            var uri = _urlProvider.CrossAppEndpointUri(_appName);
            // Calling PrepareChannel again replaces the stored proxy with a new one for the same
            // URI.
            _host = _factory.CreateChannel(uri);
        }

        public void TryOpenLocalDir()
        {
            AssertHost();

            try
            {
                _host.OpenDiskIfPossible();
            }
            catch (Exception ex)
            {
                _logger.Info("Failed to open Disk.", ex);
            }
        }

        public void TryLogin()
        {
            AssertHost();

            try
            {
                _host.OpenLoginIfNeeded();
            }
            catch (Exception ex)
            {
                _logger.Info("Failed to open login.", ex);
            }
        }

        public void TryEnsureUiIsRunning()
        {
            AssertHost();

            try
            {
                _host.EnsureUiIsRunning();
            }
            catch (Exception ex)
            {
                _logger.Info("Failed to ensure UI is running.", ex);
            }
        }

        public void TryStartCameraUpload(string[] applicationArgs)
        {
            AssertHost();

            try
            {
                _host.StartCameraUpload(applicationArgs);
            }
            catch (Exception e)
            {
                _logger.Info($"Failed to start camera upload.", e);
            }
        }

        /// <summary>
        /// Runs outside each Try* method's try block, so this exception reaches the caller instead
        /// of being logged.
        /// </summary>
        private void AssertHost()
        {
            if (_host == null)
                throw new InvalidOperationException("Host is not initialized");
        }
    }
}
