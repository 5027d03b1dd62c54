/*
 * Lets a WebApplication configure CoreWCF services and be returned as an IHost for chaining; a
 * null app is rejected with ArgumentNullException before CoreWCF's own extension is called.
 */
using System;
using CoreWCF.Configuration;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;


namespace CoreWCF.Configuration
{
  static class WebApplicationExtensions
  {
    public static IHost UseServiceModel(this WebApplication app, Action<IServiceBuilder> configureServices)
    {
      if (app == null)
      {
        throw new ArgumentNullException(nameof(app));
      }

      ServiceModelApplicationBuilderExtensions.UseServiceModel(app, configureServices);
      return app;
    }
  }
}
