/*
 * Builds the app's Autofac container, publishes it as the static IoCContainer.Container, and
 * checks three things: the app entry point resolves, the error-report email configuration is the
 * production type, and each component registered as IHubAction can be built. Each hub action is
 * resolved through its own registration, so one failure does not hide the others.
 */
using App.Core.App;
using App.Core.ErrorReport;
using App.Core.HubCommunication.SignalRBoilerplate;
using Autofac;
using Autofac.Core;
using Common.IoC;
using Pririnor.App.ErrorReport.Configuration;
using Pririnor.App.Infrastructure;
using Xunit;

namespace Pririnor.Tests.App;

[Collection("IoCContainer")]
public class AppContainerTests
{
    /// <summary>
    /// A missing registration fails before any constructor runs; a constructor that calls a
    /// Windows-only API (PlatformNotSupportedException) is not a gap of the container.
    /// </summary>
    [Fact]
    public void The_app_container_resolves_the_app_and_every_hub_action_with_the_app_overrides_winning()
    {
        using var container = IoCConfig.BuildContainer();
        IoCContainer.Container = container;

        Assert.NotNull(container.Resolve<ISyncClientApp>());
        Assert.IsType<ProductionErrorReportEmailConfiguration>(container.Resolve<IErrorReportEmailConfiguration>());

        var hubAction = new TypedService(typeof(IHubAction));
        var actions = container.ComponentRegistry.ServiceRegistrationsFor(hubAction).ToList();
        var failures = actions.Select(action =>
        {
            try
            {
                // Resolving through one specific registration builds that implementation;
                // resolving IHubAction by type would build only the last one registered.
                container.ResolveComponent(new ResolveRequest(hubAction, action, []));
                return null;
            }
            catch (DependencyResolutionException e)
            {
                // Autofac nests the constructor's exception inside DependencyResolutionExceptions,
                // so the loop walks down to the innermost cause before judging it.
                Exception inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                return inner is PlatformNotSupportedException ? null : action.Registration.Activator.LimitType.Name + ": " + inner.Message;
            }
        }).OfType<string>().ToList();

        Assert.NotEmpty(actions);
        Assert.Empty(failures);
    }
}
