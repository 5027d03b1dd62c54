/*
 * Six read-only strings for paths and process names: sync, hub project, UI, Electron, hub name and
 * UI name.
 */
namespace App.Core.ProcessManagement
{
    public interface IProcessPathProvider
    {
        string SyncProcessPath { get; }
        string HubProjectPath { get; }
        string UiPath { get; }
        string ElectronPath { get; }
        string HubProcessName { get; }
        string UiProcessName { get; }
    }
}
