/*
 * Shows the Error_crypt overlay on paths for which the host answers CanShowFailedIconForCrypt with
 * true. Priority is fixed at 0.
 */
using System.Drawing;
using ShellExtensions.Common.Services;
using System;

namespace ShellExtensions.Common.Extensions
{
    public class OverlayIconErrorCryptExtension : IOverlayIconErrorCryptExtension
    {
        readonly IResourcesProvider _resourcesProvider;
        private readonly IAppRequest _appRequest;

        public OverlayIconErrorCryptExtension(IResourcesProvider resourcesProvider, IAppRequest appRequest)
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
                return _appRequest.CanShowFailedIconForCrypt(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Icon GetOverlayIcon()
        {
            return _resourcesProvider.Error_crypt;
        }

        public int GetPriority()
        {
            return 0;
        }
    }
}
