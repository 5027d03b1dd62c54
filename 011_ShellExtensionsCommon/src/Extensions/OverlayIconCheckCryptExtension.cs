/*
 * Shows the Icon_check_crypt overlay on paths for which the host answers CanShowInSyncIconForCrypt
 * with true. Priority is fixed at 0.
 */
using System.Drawing;
using ShellExtensions.Common.Services;
using System;

namespace ShellExtensions.Common.Extensions
{
    public class OverlayIconCheckCryptExtension : IOverlayIconCheckCryptExtension
    {
        readonly IResourcesProvider _resourcesProvider;
        private readonly IAppRequest _appRequest;

        public OverlayIconCheckCryptExtension(IResourcesProvider resourcesProvider,IAppRequest appRequest)
        {
            _resourcesProvider = resourcesProvider;
            _appRequest = appRequest;
        }

        public bool CanShowOverlay(string path)
        {
            try
            { 
                // WcfClient already turns a stopped process or a failed call into false. This
                // catch also turns exceptions from the process check or the channel setup into
                // false, so no exception leaves this method.
                return _appRequest.CanShowInSyncIconForCrypt(path);

            }
            catch (Exception)
            {
                return false;
            }
        }

        public Icon GetOverlayIcon()
        {
            return _resourcesProvider.Icon_check_crypt;
        }

        public int GetPriority()
        {
            return 0;
        }
    }
}
