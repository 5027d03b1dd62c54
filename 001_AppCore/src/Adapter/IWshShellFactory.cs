namespace App.Core.Adapter;

/// <summary>
/// Creates the Windows Script Host shell, whose CreateShortcut gives an IWshRuntimeLibrary.IWshShortcut.
/// </summary>
public interface IWshShellFactory
{
    dynamic CreateWshShell();
}
