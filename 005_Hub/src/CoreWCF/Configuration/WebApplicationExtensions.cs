/*
 * Adds a WebApplication overload of UseServiceModel that rejects a null app, runs the
 * IApplicationBuilder version of the setup on it, and returns the same app as its IHost.
 */
using CoreWCF.Configuration;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using System;

namespace CoreWCF.Configuration
{
    internal static class WebApplicationExtensions
    {
        public static IHost UseServiceModel(this WebApplication app, Action<IServiceBuilder> configureServices)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            ((IApplicationBuilder)app).UseServiceModel(configureServices);
            return app;
        }
    }
}
