/*
 * Sets the process's taskbar app user model id through a P/Invoke into shell32, and turns a
 * failing result into an exception.
 */
using System.Runtime.InteropServices;
using Common.Logging;

namespace App.Core.Adapter.SetCurrentProcessExplicitAppUserModelID;

/// <summary>
/// Calls shell32 on Windows; other systems have no taskbar id, so there the id is only logged.
/// </summary>
public class SetCurrentProcessExplicitAppUserModelIDAdapter : ISetCurrentProcessExplicitAppUserModelID
{
    private readonly ILogger _logger;

    public SetCurrentProcessExplicitAppUserModelIDAdapter(ILogger logger)
    {
        _logger = logger;
    }

    public void SetCurrentProcessExplicitAppUserModelID(string appUserModelId)
    {
        if (!OperatingSystem.IsWindows())
        {
            _logger.Debug($"No taskbar on this system for the app user model id {appUserModelId}");
            return;
        }

        // A negative HRESULT from the native call is thrown as a .NET exception; zero and other
        // non-negative results return quietly.
        Marshal.ThrowExceptionForHR(SetCurrentProcessExplicitAppUserModelIDNative(appUserModelId));
    }

    /// <summary>
    /// CharSet.Unicode passes the id as a UTF-16 string, as the wide-character shell function
    /// expects.
    /// </summary>
    [DllImport("shell32.dll", EntryPoint = "SetCurrentProcessExplicitAppUserModelID", CharSet = CharSet.Unicode)]
    private static extern int SetCurrentProcessExplicitAppUserModelIDNative(string appId);
}
