namespace App.Core.App;

/// <summary>
/// Ends or restarts the running app.
/// </summary>
public interface IAppHelperService
{
    /// <summary>
    /// Tears the session down, then ends the app.
    /// </summary>
    void CloseApp();

    /// <summary>
    /// Restarts at once, for a session that is already torn down.
    /// </summary>
    void RestartApp();

    /// <summary>
    /// Tears the session down, then restarts, so the new instance starts from a clean state.
    /// </summary>
    void RestartAppCleaned();
}
