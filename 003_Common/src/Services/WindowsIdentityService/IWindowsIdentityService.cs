namespace Common.Services.WindowsIdentityService
{
    /// <summary>
    /// Returns a Windows security identifier as a string.
    /// </summary>
    public interface IWindowsIdentityService
    {
        string GetWindowsSid();
    }
}
