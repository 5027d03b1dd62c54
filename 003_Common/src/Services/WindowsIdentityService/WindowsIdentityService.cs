/*
 * Gives the current Windows user's SID as a string, or null when the identity from the factory has
 * no User SID.
 */
using Common.Adapter;

namespace Common.Services.WindowsIdentityService
{
    public class WindowsIdentityService : IWindowsIdentityService
    {
        private readonly IWindowsIdentityFactory _windowsIdentityFactory;

        public WindowsIdentityService(IWindowsIdentityFactory windowsIdentityFactory)
        {
            _windowsIdentityFactory = windowsIdentityFactory;
        }

        public string GetWindowsSid() => _windowsIdentityFactory.GetCurrent().User?.ToString();
    }
}
