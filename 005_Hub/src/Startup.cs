/*
 * Configures the web host. It sets a CORS policy for two local origins, SignalR with only the
 * encrypting protocol, and UiMessageBroker mapped as the hub endpoint.
 */
using Hub.Security;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Protocol;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Collections.Generic;

namespace Hub;

public class Startup
{
    private const string CorsPolicy = "CorsPolicy";

    public void ConfigureServices(IServiceCollection services)
    {
        AddCorsDefinition(services);
        ReplaceStandardProtocolsWithCrypto(services);
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        // UseCors must sit between UseRouting and UseEndpoints for the policy to apply to the hub
        // endpoint.
        app.UseRouting()
            .UseCors(CorsPolicy)
            .UseEndpoints(endpoints => 
            {
                endpoints.MapHub<UiMessageBroker>("/hubs/ui");
            });
    }

    private static void AddCorsDefinition(IServiceCollection services)
    {
        services.AddCors(options => options.AddPolicy(CorsPolicy, builder => 
            builder.WithOrigins(new List<string> { "https://localhost:44380", "http://localhost:8080" }.ToArray())
                .AllowAnyHeader()
                .AllowAnyMethod()));
    }

    private static void ReplaceStandardProtocolsWithCrypto(IServiceCollection services)
    {
        var signalRServerBuilder = services.AddSignalR(options =>
        {
            options.EnableDetailedErrors = true;
            // Removes any upper bound on incoming message size.
            options.MaximumReceiveMessageSize = long.MaxValue;
        });
        // Clearing all registered protocols first leaves the crypto protocol as the only one a
        // client can negotiate.
        signalRServerBuilder.Services.RemoveAll<IHubProtocol>();
        signalRServerBuilder.AddCryptoProtocol();
    }
}
