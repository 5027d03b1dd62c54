// Stands in for CoreWCF (not served by the package registry): the service registration calls the
// hosts make on their ASP.NET Core app.
using CoreWCF.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace CoreWCF.Configuration;

public interface IServiceBuilder
{
    IServiceBuilder AddService<TService>() where TService : class;
    IServiceBuilder AddServiceEndpoint<TService, TContract>(Binding binding, Uri address) where TService : class;
}

public static class ServiceModelServiceCollectionExtensions
{
    public static IServiceCollection AddServiceModelServices(this IServiceCollection services) =>
        services.AddSingleton<ServiceBuilder>();

    /// <summary>
    /// Metadata (WSDL) is published only once ServiceMetadataBehavior.HttpGetEnabled is set, which
    /// no host here does, so there is nothing to register.
    /// </summary>
    public static IServiceCollection AddServiceModelMetadata(this IServiceCollection services) => services;
}

public static class ServiceModelApplicationBuilderExtensions
{
    /// <summary>
    /// Adds the configured services and answers a POST to an endpoint's address path (the path of
    /// the URI; the app's own URLs decide where it listens) with that endpoint's SOAP dispatcher.
    /// </summary>
    public static IApplicationBuilder UseServiceModel(this IApplicationBuilder app, Action<IServiceBuilder> configureServices)
    {
        var builder = app.ApplicationServices.GetService<ServiceBuilder>()
            ?? throw new InvalidOperationException("AddServiceModelServices must be called on the host's services before UseServiceModel.");
        configureServices(builder);
        app.Use(next => context =>
            HttpMethods.IsPost(context.Request.Method) && builder.Find(context.Request.Path) is { } endpoint
                ? endpoint.HandleAsync(context)
                : next(context));
        return app;
    }
}

internal sealed class ServiceBuilder : IServiceBuilder
{
    private readonly HashSet<Type> _services = [];
    private readonly List<SoapEndpoint> _endpoints = [];

    public IServiceBuilder AddService<TService>() where TService : class
    {
        _services.Add(typeof(TService));
        return this;
    }

    public IServiceBuilder AddServiceEndpoint<TService, TContract>(Binding binding, Uri address) where TService : class
    {
        if (!_services.Contains(typeof(TService)))
            throw new InvalidOperationException($"Service {typeof(TService)} must be added with AddService before its endpoints.");
        if (!typeof(TContract).IsAssignableFrom(typeof(TService)))
            throw new InvalidOperationException($"{typeof(TService)} does not implement contract {typeof(TContract)}.");
        lock (_endpoints)
            _endpoints.Add(new SoapEndpoint(typeof(TService), typeof(TContract), binding, address));
        return this;
    }

    public SoapEndpoint Find(PathString path)
    {
        lock (_endpoints)
            return _endpoints.FirstOrDefault(e => string.Equals(e.Path, path.Value?.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
    }
}
