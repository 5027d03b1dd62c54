/*
 * Produces a System.Diagnostics.ProcessStartInfo, which only describes a launch, from a port and
 * an extra parameter string.
 */
using System.Diagnostics;

namespace App.Core.HubCommunication.LifetimeManagement.ProcessManagement
{
    public interface IUxProcessStartInfoFactory
    {
        ProcessStartInfo CreateInfoForUi(int port, string additionalParameters);
    }
}
