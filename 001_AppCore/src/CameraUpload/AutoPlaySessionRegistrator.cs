/*
 * Registers the app's AutoPlay handlers when they are missing, or refreshes the handler text when
 * they are already registered. RegisterOrUpdateRegistryEntries builds one AutoPlayConfiguration
 * from the app name, the given file path and the localized handler text, and passes that same
 * configuration to the check and to whichever branch follows. Each Safe* wrapper catches every
 * exception from the registrator and logs a warning, so no step here throws to the caller. A check
 * that throws counts as "not registered", so a failing check leads to a full registration attempt.
 */
using App.Core.Services;
using Common.CameraUpload;
using Common.Logging;
using Common.Services.AppService;

namespace App.Core.CameraUpload
{
    public class AutoPlaySessionRegistrator : IAutoPlaySessionRegistrator
    {
        private readonly IAutoPlayRegistrator _autoPlayRegistrator;
        private readonly IAppService _appService;
        private readonly ILogger _logger;
        private readonly IResourcesProvider _resourcesProvider;

        public AutoPlaySessionRegistrator(
            IAutoPlayRegistrator autoPlayRegistrator, IAppService appService, ILogger logger,
            IResourcesProvider resourcesProvider)
        {
            _autoPlayRegistrator = autoPlayRegistrator;
            _appService = appService;
            _logger = logger;
            _resourcesProvider = resourcesProvider;
        }

        public void RegisterOrUpdateRegistryEntries(string appFilePath)
        {
            var configuration = new AutoPlayConfiguration(_appService.AppName, appFilePath, _resourcesProvider.CameraUploadAutoPlayHandlerText);
            // When the check fails with an exception, SafeAutoPlayHandlersAreRegistered returns
            // false, so this takes the registration branch.
            if (SafeAutoPlayHandlersAreRegistered(configuration))
                SafeTryUpdateAutoHandlerText(configuration);
            else
                SafeRegisterAutoPlayHandlers(configuration);
        }

        private bool SafeAutoPlayHandlersAreRegistered(AutoPlayConfiguration configuration)
        {
            try
            {
                return _autoPlayRegistrator.AutoPlayHandlersAreRegistered(configuration);
            }
            catch (System.Exception e)
            {
                _logger.Warn($"{nameof(AutoPlaySessionRegistrator)}: Check {nameof(_autoPlayRegistrator.AutoPlayHandlersAreRegistered)}", e);
            }
            // Reached only after a caught exception; false means the caller goes on to register
            // the handlers.
            return false;
        }

        private void SafeTryUpdateAutoHandlerText(AutoPlayConfiguration configuration)
        {
            try
            {
                _autoPlayRegistrator.TryUpdateAutoHandlerText(configuration);
            }
            catch (System.Exception e)
            {
                _logger.Warn($"{nameof(AutoPlaySessionRegistrator)}: Failed {nameof(_autoPlayRegistrator.TryUpdateAutoHandlerText)}", e);
            }
        }

        private void SafeRegisterAutoPlayHandlers(AutoPlayConfiguration configuration)
        {
            try
            {
                RegisterAutoPlayHandlers(configuration);
            }
            catch (System.Exception e)
            {
                _logger.Warn($"{nameof(AutoPlaySessionRegistrator)}: Failed {nameof(RegisterAutoPlayHandlers)}", e);
            }
        }

        /// <summary>
        /// The five steps share one try in SafeRegisterAutoPlayHandlers, so a throw in any step
        /// skips the steps after it and leaves the earlier ones in place.
        /// </summary>
        private void RegisterAutoPlayHandlers(AutoPlayConfiguration configuration)
        {
            _autoPlayRegistrator.RegisterNonWpdHandler(configuration);
            _autoPlayRegistrator.AssociateNonWpdHandler(configuration);
            _autoPlayRegistrator.RegisterWpdHandler(configuration);
            _autoPlayRegistrator.AssociateWpdHandler(configuration);
            _autoPlayRegistrator.RegisterControlPanelAssociations(configuration);
        }
    }
}
