/*
 * Builds the ProcessStartInfo for the release UI. The executable is the UI path plus ".exe", and
 * the arguments are "--port:<port>" followed by the extra parameters. The process runs without a
 * window, with standard output redirected as UTF-8.
 */
using System.Diagnostics;
using System.Text;
using App.Core.ProcessManagement;

namespace App.Core.HubCommunication.LifetimeManagement.ProcessManagement;

public class ReleaseUxProcessStartInfoFactory : IUxProcessStartInfoFactory
{
    private readonly IProcessPathProvider _processPathProvider;

    public ReleaseUxProcessStartInfoFactory(IProcessPathProvider processPathProvider)
    {
        _processPathProvider = processPathProvider;
    }

    public ProcessStartInfo CreateInfoForUi(int port, string additionalParameters)
    {
        return new ProcessStartInfo
        {
            FileName = _processPathProvider.UiPath + ".exe",
            Arguments = $"--port:{port} {additionalParameters}",
            RedirectStandardOutput = true,
            CreateNoWindow = true,
            UseShellExecute = false,
            StandardOutputEncoding = Encoding.UTF8, //mainModuleFileName is CP850
        };
    }
}
