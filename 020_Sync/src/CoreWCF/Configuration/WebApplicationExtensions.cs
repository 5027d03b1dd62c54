/*
 * Lets a WebApplication call UseServiceModel and get the app back as an IHost, so CoreWCF setup
 * can be chained. A null app throws ArgumentNullException.
 */
using CoreWCF.Configuration;

namespace CoreWCF.Configuration
{
    static class WebApplicationExtensions
    {
        public static Microsoft.Extensions.Hosting.IHost UseServiceModel(this Microsoft.AspNetCore.Builder.WebApplication app, Action<IServiceBuilder> configureServices)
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
