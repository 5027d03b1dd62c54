/*
 * Shows the Sync overlay on paths for which the host answers CanShowToSyncIcon with true. Priority
 * is always 0.
 */
using System.Drawing;
using ShellExtensions.Common.Services;
using System;

namespace ShellExtensions.Common.Extensions
{
    public class OverlayIconSyncExtension : IOverlayIconSyncExtension
    {
        private readonly IResourcesProvider _resourcesProvider;
        private readonly IAppRequest _appRequest;

        public OverlayIconSyncExtension(IResourcesProvider resourcesProvider, IAppRequest appRequest)
        {
            _resourcesProvider = resourcesProvider;
            _appRequest = appRequest;
        }

        public bool CanShowOverlay(string path)
        {
            try
            {
                // A stopped process or a failed remote call already yields false from WcfClient.
                // The catch covers exceptions thrown before the remote call, such as from the
                // process check or the channel setup.
                return _appRequest.CanShowToSyncIcon(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Icon GetOverlayIcon()
        {
            return _resourcesProvider.Sync;
        }

        public int GetPriority()
        {
            return 0;
        }
    }
}
