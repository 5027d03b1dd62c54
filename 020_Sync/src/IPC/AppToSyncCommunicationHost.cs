/*
 * Hosts the app-to-sync request service as a CoreWCF endpoint over basic HTTP on a local port,
 * inside an ASP.NET Core web application. Start records the port, registers the injected contract
 * object as the service instance, maps the endpoint at the address the pipe endpoint provider
 * derives from that port, and launches the server. Stop shuts that application down and drops the
 * reference so Start can build a fresh one.
 */
using System.Threading;
using Core.IPC;
using CoreWCF;
using CoreWCF.Channels;
using CoreWCF.Configuration;
using CoreWCF.Description;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Sync.IPC
{
    public class AppToSyncCommunicationHost : IAppToSyncCommunicationHost
    {
        /// <summary>
        /// Registered as the one service instance, so every incoming call is handled by this same
        /// object.
        /// </summary>
        private readonly IAppToSyncCommunicationContract _appToSyncCommunicationContract;
        private readonly ISyncPipeEndpointProvider _syncPipeEndpointProvider;
        private WebApplication? _app;

        public AppToSyncCommunicationHost(ISyncPipeEndpointProvider syncPipeEndpointProvider,
            IAppToSyncCommunicationContract appToSyncCommunicationContract)
        {
            _syncPipeEndpointProvider = syncPipeEndpointProvider;
            _appToSyncCommunicationContract = appToSyncCommunicationContract;
        }

        /// <summary>
        /// Holds the port passed to the last Start call and stays set after Stop.
        /// </summary>
        public int CommunicationPort { get; private set; }

        /// <summary>
        /// Returns while the server is still running, because the task from RunAsync is not
        /// awaited, so a failure to bind the port is not thrown from here.
        /// </summary>
        public void Start(int port)
        {
            CommunicationPort = port;

            var builder = WebApplication.CreateBuilder();
            builder.WebHost.ConfigureKestrel((_, options) => { options.AllowSynchronousIO = true; });

            var serviceInstance = new ServiceDescriptor(typeof(AppToSyncRequestHandler), _appToSyncCommunicationContract);
            builder.Services.AddServiceModelServices();
            builder.Services.AddServiceModelMetadata();
            // Makes addresses in published metadata follow the host and port of the incoming
            // request.
            builder.Services.AddSingleton<IServiceBehavior, UseRequestHeadersForMetadataAddressBehavior>();
            builder.Services.Add(serviceInstance);
            _app = builder.Build();

            var basicHttpBinding = new BasicHttpBinding
            {
                MaxReceivedMessageSize = IpcConfig.MaxReceivedMessageSize,
                ReceiveTimeout = IpcConfig.ReceiveTimeout,
                SendTimeout = IpcConfig.SendTimeout
            };

            _app.UseServiceModel(serviceBuilder =>
            {
                serviceBuilder.AddService<AppToSyncRequestHandler>();
                // The endpoint address and the listening URL are both built from
                // CommunicationPort, so both use the same port.
                serviceBuilder.AddServiceEndpoint<AppToSyncRequestHandler, IAppToSyncCommunicationContract>(
                    basicHttpBinding,
                    _syncPipeEndpointProvider.AppToSyncEndPoint(CommunicationPort));
            });

            _app.RunAsync($"http://localhost:{CommunicationPort}/");
        }

        /// <summary>
        /// Calling Stop before Start, or twice, does nothing beyond clearing _app.
        /// </summary>
        public void Stop()
        {
            try
            {
                // Only starts the shutdown without awaiting it, so only exceptions thrown before
                // its task is returned reach the catch below.
                _app?.StopAsync(new CancellationToken());
            }
            catch
            {
                _ = _app?.DisposeAsync();
            }
            finally { _app = null; }
        }
    }
}
