/*
 * Queries WMI for Win32_OperatingSystem and returns the first result, or null when the query
 * yields none.
 */
using System.Linq;
using System.Management;

namespace Updater.App.Factories
{
    public class ManagementObjectFactory : IManagementObjectFactory
    {
        public ManagementObject SearchManagementObject()
        {
            var objectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            return objectSearcher.Get().Cast<ManagementObject>().FirstOrDefault();
        }
    }
}
