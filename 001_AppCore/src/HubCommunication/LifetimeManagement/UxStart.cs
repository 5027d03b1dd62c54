/*
 * Creates, for a given port, the callback that starts the UI process, and keeps the process it
 * starts. The callback builds start info from the parameters it receives, starts the process and
 * caches its main module file name. It then awaits the client key read from the process's standard
 * output. MainModuleFileName only succeeds after the callback has run.
 */
using App.Core.HubCommunication.LifetimeManagement.ProcessManagement;
using App.Core.HubCommunication.Security;
using Common.Adapter;

namespace App.Core.HubCommunication.LifetimeManagement;

public class UxStart : IUxStart
{
    private readonly IUiStandardOutput _uiStandardOutput;
    private readonly IProcessFactory _processFactory;
    private readonly IUxProcessStartInfoFactory _infoFactory;
    private string? _mainModuleFileName;
    private IProcess? _currentProcess;

    public UxStart(IUxProcessStartInfoFactory infoFactory, IProcessFactory processFactory, IUiStandardOutput uiStandardOutput)
    {
        _infoFactory = infoFactory;
        _processFactory = processFactory;
        _uiStandardOutput = uiStandardOutput;
    }

    public Func<string, Task<string>> CreateCallback(int port)
    {
        return async parameters =>
        {
            var processStartInfo = _infoFactory.CreateInfoForUi(port, parameters);
            _currentProcess = _processFactory.Start(processStartInfo);
            _mainModuleFileName = _currentProcess.MainModuleFileName();
            return await _uiStandardOutput.WaitForUiClientKeyAsync(_currentProcess);
        };
    }

    public string MainModuleFileName()
    {
        if (string.IsNullOrEmpty(_mainModuleFileName))
        {
            // Thrown while the callback has not run yet, or when the process reported an empty
            // module name.
            throw new ProcessNotInitialized();
        }
        return _mainModuleFileName!;
    }
}
