/*
 * Startup step for the service process; its one action is to set the security protocol.
 */
using Updater.Common.Adapter;
using Updater.Common.Interfaces;

namespace Updater.Core.MaintenanceService.Services
{
    public class BootStrapper : IBootStrapper
    {
        private readonly IServicePointManager _servicePointManager;

        public BootStrapper(IServicePointManager servicePointManager)
        {
            _servicePointManager = servicePointManager;
        }

        public void BootStrap()
        {
            SetSecurityFlags();
        }

        private void SetSecurityFlags()
        {
            // Assignment replaces the protocol set rather than adding to it, leaving TLS 1.2 as
            // the only value given.
            _servicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        }
    }
}
