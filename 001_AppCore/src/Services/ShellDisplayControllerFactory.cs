/*
 * Chooses which shell display controller to hand out from the UseShellExtensions setting. The full
 * controller gets its five dependencies from the IoC container, while the inactive one needs only
 * the shell extensions service.
 */
using App.Core.HubCommunication;

using Common.Crypt;
using Common.IoC;
using Common.Services.SettingsService;

using Core.MultifolderInterfaces;


namespace App.Core.Services
{
    public class ShellDisplayControllerFactory : IShellDisplayControllerFactory
    {
        private ISettingsService settingsService;

        public ShellDisplayControllerFactory(ISettingsService settingsService)
        {
            this.settingsService = settingsService;
        }

        public IShellDisplayController Controller()
        {
            // The setting is read on every call and each call builds a new controller, so a change
            // applies to the next call.
            if (settingsService.UseShellExtensions)
            {
                return new ShellDisplayController(
                    IoCContainer.Resolve<global::App.Core.IPC.IAppToSyncCommunicator>(),
                    IoCContainer.Resolve<ICryptFeatureFlag>(),
                    IoCContainer.Resolve<IAppToUiCommunicator>(),
                    IoCContainer.Resolve<IMultifolderFeatureContext>(),
                    IoCContainer.Resolve<IShellExtensionsService>());
            }
            else
            {
                return new ShellInactiveDisplayController(IoCContainer.Resolve<IShellExtensionsService>());
            }
        }
    }
}
