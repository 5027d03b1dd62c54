/*
 * Reads a Windows service's status and waits, up to a timeout, for another status.
 */
using System;
using System.ServiceProcess;

namespace Updater.App.Adapter
{
    public interface IServiceController
    {
        ServiceControllerStatus Status { get; }
        void WaitForStatus(ServiceControllerStatus status, TimeSpan timeout);
    }
}
