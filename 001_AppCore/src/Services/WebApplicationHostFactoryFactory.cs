/*
 * Builds ASP.NET Core web applications that host CoreWCF services. The first registers only the
 * service-model services. The second also registers a given cross-app host object. The third fully
 * wires the sync-to-app handler on a port. Each builder enables synchronous IO in Kestrel before
 * registering services, and each returns the built app without starting it.
 */
using Autofac;
using CoreWCF;
using CoreWCF.Channels;
using CoreWCF.Configuration;
using CoreWCF.Description;


using Core.IPC;

using App.Core.CrossAppIPC;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using App.Core.IPC;

namespace App.Core.Services;

public class WebApplicationHostFactoryFactory : IWebApplicationHostFactory
{
    private readonly ISyncToAppCommunicationContract _syncToAppCommunicationContract;
    private readonly ISyncPipeEndpointProvider _syncPipeEndpointProvider;

    public WebApplicationHostFactoryFactory(ISyncToAppCommunicationContract syncToAppCommunicationContract,
        ISyncPipeEndpointProvider syncPipeEndpointProvider)
    {
        _syncToAppCommunicationContract = syncToAppCommunicationContract;
        _syncPipeEndpointProvider = syncPipeEndpointProvider;
    }

    public WebApplication CreateShellExtensionHost(string baseAddress)
    {
        var builder = WebApplication.CreateBuilder();

        builder.WebHost.ConfigureKestrel((_, options) =>
        {
            // Kestrel rejects synchronous request and response body IO by default; this turns it
            // on for the services hosted here.
            options.AllowSynchronousIO = true;
        });

        builder.Services.AddServiceModelServices();

        var app = builder.Build();
        // The address is only added to the URLs the app listens on; no service is mapped in this
        // method.
        app.Urls.Add(baseAddress);
            
        return app;
    }

    public WebApplication CreateCrossAppCommunicationHost(string baseAddress, ICrossAppHost crossAppHostInstance)
    {
        var builder = WebApplication.CreateBuilder();

        builder.WebHost.ConfigureKestrel((_, options) =>
        {
            options.AllowSynchronousIO = true;
        });

        // An instance descriptor registers the supplied object as a singleton for the CrossAppHost
        // type, so the container hands out that object rather than building a new one.
        var crossAppHostServiceDescriptor = new ServiceDescriptor(typeof(CrossAppHost), crossAppHostInstance);
        builder.Services.AddServiceModelServices().AddServiceModelMetadata();
        builder.Services.Add(crossAppHostServiceDescriptor);
            
        var app = builder.Build();
        app.Urls.Add(baseAddress);
            
        return app;
    }

    public WebApplication CreateSyncToAppHost(int port)
    {
        var builder = WebApplication.CreateBuilder();

        builder.WebHost.ConfigureKestrel((_, options) =>
        {
            options.AllowSynchronousIO = true;
        });

        var syncToAppRequestHandlerDescriptor =
            new ServiceDescriptor(typeof(SyncToAppRequestHandler), _syncToAppCommunicationContract);

        builder.Services.AddServiceModelServices().AddServiceModelMetadata();
        // Makes generated metadata take its addresses from the host in the incoming request
        // headers.
        builder.Services.AddSingleton<IServiceBehavior, UseRequestHeadersForMetadataAddressBehavior>();
        builder.Services.Add(syncToAppRequestHandlerDescriptor);

        var app = builder.Build();

        // Message size and timeouts come from IpcConfig rather than the BasicHttpBinding defaults.
        var net = new BasicHttpBinding
        {
            MaxReceivedMessageSize = IpcConfig.MaxReceivedMessageSize,
            ReceiveTimeout = IpcConfig.ReceiveTimeout,
            SendTimeout = IpcConfig.SendTimeout
        };
        
        app.UseServiceModel(serviceBuilder =>
        {
            serviceBuilder.AddService<SyncToAppRequestHandler>();
            // The endpoint address is derived from the port by the endpoint provider; this method
            // adds no URL to app.Urls.
            serviceBuilder.AddServiceEndpoint<SyncToAppRequestHandler, ISyncToAppCommunicationContract>(net, _syncPipeEndpointProvider.SyncToAppEndPoint(port));
        });

        return app;
    }
}
