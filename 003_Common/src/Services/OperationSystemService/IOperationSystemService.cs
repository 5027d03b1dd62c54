namespace Common.Services.OperationSystemService
{
    /// <summary>
    /// Reports OS facts: bitness, Windows version as an enum or a string, and platform version.
    /// WindowsVersion is ordered, from Unknown at 0 up to Win10.
    /// </summary>
    public interface IOperationSystemService
    {
        bool Is64Bit();
        bool IsWin10OrGreater();
        WindowsVersion GetWindowsVersion();
        string GetOsVersion();
        string GetPlatformVersion();
    }
    public enum WindowsVersion
    {
        Unknown = 0,
        PreVista,
        Vista,
        Win7,
        Win8,
        Win10
    }
}
