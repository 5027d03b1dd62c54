/*
 * Reads the operating system version and service pack major version through a System.Management
 * object, and joins them into one four-part version string. IsSystemConfigValid accepts only a
 * string of exactly four dot-separated digit groups.
 */
using System.Management;
using System.Text.RegularExpressions;
using Updater.App.Factories;
using Updater.App.Models;
using Updater.Common.Logging;

namespace Updater.App.Services
{
    public class SystemConfigHandler : ISystemConfigHandler
    {
        /// <summary>
        /// Anchored at both ends, so it accepts exactly four groups of digits, such as 6.1.7601.1,
        /// and rejects three groups or any suffix.
        /// </summary>
        private static readonly Regex VersionRegex = new Regex(@"^\d+\.\d+\.\d+\.\d+$");
        private readonly ILogger _logger;
        private readonly IManagementObjectFactory _managementObjectFactory;

        public SystemConfigHandler(ILogger logger, IManagementObjectFactory managementObjectFactory)
        {
            _logger = logger;
            _managementObjectFactory = managementObjectFactory;
        }

        public SystemConfig LoadSystemConfig()
        {
            var mosOs = _managementObjectFactory.SearchManagementObject();

            // Value.ToString() throws if either property value is null.
            var version = mosOs.Properties["Version"].Value.ToString();
            var servicePack = mosOs.Properties["ServicePackMajorVersion"].Value.ToString();

            var systemConfig = new SystemConfig
            {
                SystemVersion = version + "." + servicePack
            };
            _logger.Info("SystemConfigHandler-LoadSystemConfig: Os version is {0}", systemConfig.SystemVersion);
            
            return systemConfig;
        }

        public bool IsSystemConfigValid(SystemConfig systemConfig)
        {
            // A null config or a null version is reported as invalid instead of throwing.
            if (systemConfig?.SystemVersion == null) return false;

            return VersionRegex.Match(systemConfig.SystemVersion).Success;
        }
    }
}
