/*
 * Declares one search method that returns a System.Management ManagementObject.
 */
using System.Management;

namespace Updater.App.Factories
{
    public interface IManagementObjectFactory
    {
        ManagementObject SearchManagementObject();
    }
}
