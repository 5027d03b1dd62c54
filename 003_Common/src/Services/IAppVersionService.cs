namespace Common.Services
{
    /// <summary>
    /// Returns the app version as a string, not as a Version object.
    /// </summary>
    public interface IAppVersionService
    {
        string GetVersion();
    }
}
