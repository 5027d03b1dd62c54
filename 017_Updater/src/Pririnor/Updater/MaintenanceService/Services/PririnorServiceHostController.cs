/*
 * Creates the WCF host for the update executer on a named-pipe base address taken from the updater
 * settings; the inherited Open and Close then start and stop that host.
 */
using System;
using System.ServiceModel;
using Updater.Common.Logging;
using Updater.Common.Services;
using Updater.Core.MaintenanceService.Adapter;
using Updater.Core.MaintenanceService.Services;

namespace Pririnor.Updater.MaintenanceService.Services
{
    public class PririnorServiceHostController : BaseServiceHostController
    {
        private readonly ILogger _logger;
        private readonly IServiceHostFactory _serviceHostFactory;
        private readonly IUpdaterSettings _updaterSettings;

        public PririnorServiceHostController(ILogger logger, IServiceHostFactory serviceHostFactory, IUpdaterSettings updaterSettings)
        {
            _logger = logger;
            _serviceHostFactory = serviceHostFactory;
            _updaterSettings = updaterSettings;
        }

        public override void Initialize()
        {
            _logger.Info("ServiceHostController-Initialize: Start servicehost initialization");

            // The host receives a type rather than an instance, so the host creates the executers
            // and they get no injected dependencies.
            ServiceHost = _serviceHostFactory.New(typeof(PririnorUpdateServiceExecuter), new Uri[] { _updaterSettings.PipeUri });
            // The endpoint address is the pipe name relative to the base URI, and it exposes the
            // IUpdateServiceExecuter contract.
            ServiceHost.AddServiceEndpoint(typeof(IUpdateServiceExecuter), new NetNamedPipeBinding(), _updaterSettings.PipeName);

            _logger.Info("ServiceHostController-Initialize: Finished servicehost initialization");
        }
    }
}
