using System;
using Autofac;
using Updater.App.Infrastructure;
using Updater.App.Services;
using Updater.App.ViewModel;
using Updater.Common.Interfaces;
using Updater.Common.Services;

namespace Updater.App.Main
{
    internal static class Program
    {
        /// <summary>
        /// Registers the core types with the PRIRINOR settings and the Windows Forms views, then
        /// runs the app controller, which ends the process with the updater's exit code.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            var builder = new ContainerBuilder();
            CoreIoCConfig.RegisterCoreTypes(builder);
            builder.RegisterType<PririnorUpdaterSettings>().As<IUpdaterSettings>();
            builder.RegisterType<PririnorWlpUrlResource>().As<IWlpUrlResource>();
            builder.RegisterType<AppIconProvider>().As<IAppIconProvider>();
            builder.RegisterType<UpdatePrenotificationViewFactory>().As<IModelViewPresenterFactory>();
            builder.Build().Resolve<IAppController>().Run();
        }
    }
}
