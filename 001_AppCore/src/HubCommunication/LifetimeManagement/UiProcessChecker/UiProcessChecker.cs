/*
 * Reports whether the UI is running by asking the process factory for processes with the UI's
 * process name. Any match counts, whether one process or several.
 */
using App.Core.ProcessManagement;
using Common.Adapter;

namespace App.Core.HubCommunication.LifetimeManagement.UiProcessChecker;

public class UiProcessChecker : IUiProcessChecker
{
    private readonly IProcessPathProvider _processPathProvider;
    private readonly IProcessFactory _processFactory;

    public UiProcessChecker(IProcessPathProvider processPathProvider, IProcessFactory processFactory)
    {
        _processPathProvider = processPathProvider;
        _processFactory = processFactory;
    }

    public bool IsUiProcessRunning()
    {
        return _processFactory.GetProcessesByName(_processPathProvider.UiProcessName).Any();
    }
}
