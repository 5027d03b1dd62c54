/*
 * Reports facts about the running operating system from Environment and OperatingSystem, including
 * a coarse Windows release mapped from the version number.
 */
using System;

namespace Common.Services.OperationSystemService
{
    public class OperationSystemService : IOperationSystemService
    {
        public bool Is64Bit() => Environment.Is64BitOperatingSystem;

        public bool IsWin10OrGreater() => OperatingSystem.IsWindowsVersionAtLeast(10);

        /// <summary>
        /// Unknown on systems other than Windows.
        /// </summary>
        public WindowsVersion GetWindowsVersion()
        {
            if (!OperatingSystem.IsWindows())
            {
                return WindowsVersion.Unknown;
            }

            var version = Environment.OSVersion.Version;
            // Major 6 is split by minor version: 6.0 gives Vista, 6.1 gives Win7, and any other
            // 6.x, such as 6.2 or 6.3, gives Win8. Every major above 6 maps to Win10, so 10.0
            // gives Win10.
            return version.Major switch
            {
                < 6 => WindowsVersion.PreVista,
                6 when version.Minor == 0 => WindowsVersion.Vista,
                6 when version.Minor == 1 => WindowsVersion.Win7,
                6 => WindowsVersion.Win8,
                _ => WindowsVersion.Win10
            };
        }

        public string GetOsVersion() => Environment.OSVersion.VersionString;

        public string GetPlatformVersion() => Environment.OSVersion.Version.ToString();
    }
}
