/*
 * Base for host controllers: subclasses create ServiceHost in Initialize, and Open and Close act
 * on it, so Initialize has to run first.
 */
using Updater.Core.MaintenanceService.Adapter;

namespace Updater.Core.MaintenanceService.Services
{
    public abstract class BaseServiceHostController : IServiceHostController
    {
        protected IServiceHost ServiceHost;

        public abstract void Initialize();

        public void Open()
        {
            ServiceHost.Open();
        }

        public void Close()
        {
            ServiceHost.Close();
        }
    }
}
