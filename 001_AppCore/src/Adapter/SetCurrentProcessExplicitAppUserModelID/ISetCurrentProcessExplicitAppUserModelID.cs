namespace App.Core.Adapter.SetCurrentProcessExplicitAppUserModelID;

/// <summary>
/// Gives the process the id under which the taskbar groups its windows and notifications.
/// </summary>
public interface ISetCurrentProcessExplicitAppUserModelID
{
    void SetCurrentProcessExplicitAppUserModelID(string appUserModelId);
}
