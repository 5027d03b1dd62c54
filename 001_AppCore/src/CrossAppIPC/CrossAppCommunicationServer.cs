/*
 * Hosts a CoreWCF service over basic HTTP so that cross-app calls reach this process.
 * CreateCrossAppHost builds a web application from the factory, registers CrossAppHost at an
 * endpoint named after this app, and starts it; any exception is logged as a warning and
 * swallowed. CloseCrossAppHost stops the host and Dispose disposes it, both without awaiting, and
 * both do nothing if no host was created.
 */
using App.Core.Services;
using Common.Debugging;
using Common.Logging;
using Common.Services.AppService;
using CoreWCF;
using CoreWCF.Configuration;
using IWebApplicationHostFactory = App.Core.Services.IWebApplicationHostFactory;

namespace App.Core.CrossAppIPC
{
    public class CrossAppCommunicationServer(ILogger logger, WCFClient.IUrlProvider urlProvider, IWebApplicationHostFactory webApplicationHostFactory,
        IAppService appService, ICrossAppHost crossAppHost) : ICrossAppCommunicationServer, IDisposable
    {
        private Microsoft.AspNetCore.Builder.WebApplication _crossAppServiceHost;
        /// <summary>
        /// Read once at construction and used to build the endpoint URI for this app.
        /// </summary>
        private readonly string _appName = appService.AppName;

        public void CreateCrossAppHost()
        {
            try
            {
                _crossAppServiceHost = webApplicationHostFactory.CreateCrossAppCommunicationHost(urlProvider.CrossAppBaseUri(), crossAppHost);
                _crossAppServiceHost.UseServiceModel(serviceBuilder =>
                    serviceBuilder.AddService<CrossAppHost>()
                    .AddServiceEndpoint<CrossAppHost, ICrossAppHost>(new BasicHttpBinding(), urlProvider.CrossAppEndpointUri(_appName)));
                // Not awaited, so the method returns while the host keeps running in the
                // background.
                _crossAppServiceHost.RunAsync();
            }
            catch (Exception e)
            {
                logger.Warn("Failed to create cross app host. Error: {0}", e);
                Debugging.BreakIfIsAttached();
            }
        }

        public void CloseCrossAppHost()
        {
            _ = _crossAppServiceHost?.StopAsync();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
                _ = _crossAppServiceHost?.DisposeAsync();
        }
    }
}
