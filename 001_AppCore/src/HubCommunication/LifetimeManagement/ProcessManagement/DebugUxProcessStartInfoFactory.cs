/*
 * Builds the ProcessStartInfo that launches the debug UI through yarn. yarn.cmd is looked up first
 * in the Node.js install folder and then in the user's npm folder. The arguments point yarn at the
 * UI folder with the debug serve command, the port and any extra parameters, and standard output
 * is redirected as UTF-8 with a visible window.
 */
using System.Diagnostics;
using System.Text;
using App.Core.ProcessManagement;
using Common.Adapter;
using Common.Logging;

namespace App.Core.HubCommunication.LifetimeManagement.ProcessManagement;

public class DebugUxProcessStartInfoFactory : IUxProcessStartInfoFactory
{
    private readonly IProcessCommandParameters _processCommandParameters;
    private readonly IProcessPathProvider _processPathProvider;
    private readonly IEnvironment _environment;
    private readonly IFile _file;
    private readonly ILogger _logger;

    public DebugUxProcessStartInfoFactory(IProcessCommandParameters processCommandParameters, IProcessPathProvider processPathProvider,IEnvironment environment,IFile file, ILogger logger)
    {
        _processCommandParameters = processCommandParameters;
        _processPathProvider = processPathProvider;
        _environment = environment;
        _file = file;
        _logger = logger;
    }

    public ProcessStartInfo CreateInfoForUi(int port, string additionalParameters)
    {
        var commands = Arguments(port, additionalParameters);
        var processStartInfo = new ProcessStartInfo
        {
            FileName = ResolvePathToYarn(),
            Arguments = commands,
            RedirectStandardOutput = true,
            CreateNoWindow = false,
            UseShellExecute = false,
            StandardOutputEncoding = Encoding.UTF8 //mainModuleFileName is CP850
        };
        return processStartInfo;
    }

    private string ResolvePathToYarn()
    {
        // ApplicationData resolves to the roaming AppData folder, where npm places globally
        // installed commands, giving a path like ...\AppData\Roaming\npm\yarn.cmd.
        var yarnPath = Path.Combine(_environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "npm", "yarn.cmd");
        string[] locationsForInsecureYarn = { @"C:\Program Files\nodejs\yarn.cmd", yarnPath };
        // The first existing path wins, so the Program Files install is preferred. If neither path
        // exists, an error is logged and FileNotFoundException is thrown.
        foreach(var locationOfInsecureYarn in locationsForInsecureYarn)
        {
            if(_file.Exists(locationOfInsecureYarn))
            {
                return locationOfInsecureYarn;
            } 
        }
        _logger.Error("Could not find yarn at expected locations. Make sure you have installed yarn globally.");
        throw new FileNotFoundException("Could not find yarn.cmd");
    }

    private string Arguments(int port, string additionalParameters)
    {
        // For example, port 5000 with parameters "-x" gives "--cwd <UiPath> <DebugServeCommand>
        // --port:5000 -x". An empty parameter string leaves a trailing space.
        return
            $"--cwd {_processPathProvider.UiPath} " +
            $"{_processCommandParameters.DebugServeCommand} " +
            $"--port:{port} " +
            $"{additionalParameters}";
    }
}
