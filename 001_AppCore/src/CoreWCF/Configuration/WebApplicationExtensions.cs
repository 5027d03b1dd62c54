/*
 * Lets a WebApplication set up CoreWCF services in one call, rejecting a null app and returning
 * the same app as an IHost so startup code can keep chaining.
 */
using System;
using CoreWCF.Description;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace CoreWCF.Configuration;

internal static class WebApplicationExtensions
{
    public static IHost UseServiceModel(this WebApplication app, Action<IServiceBuilder> configureServices)
    {
        if (app is null)
        {
            throw new ArgumentNullException(nameof(app));
        }

        ServiceModelApplicationBuilderExtensions.UseServiceModel(app, configureServices);
        return app;
    }
}
