/*
 * Creates a shortcut in the user's Startup folder through a Windows Script Host shell object. The
 * shortcut starts the given executable with the "/hideexp" argument and shows the app icon.
 */
using System;
using App.Core.Adapter;
using Common.Adapter;
using Common.Logging;
using Common.Services.AppService;

namespace App.Core.Services;

public class AutoStartShortcutService : IAutoStartShortcutService
{
    private readonly IAppService _appService;
    private readonly ILogger _logger;
    private readonly IWshShellFactory _wshShellFactory;
    private readonly IPath _path;

    public AutoStartShortcutService(ILogger logger, IAppService appService, IWshShellFactory wshShellFactory, IPath path)
    {
        _logger = logger;
        _appService = appService;
        _wshShellFactory = wshShellFactory;
        _path = path;
    }

    public void CreateAutoStartShortcut(string executableFullPath)
    {
        // Any failure, from resolving the folder to saving the file, is logged and not rethrown.
        try
        {
            var autostartFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            var lnkPath = _path.Combine(autostartFolder, _appService.LinkName);
            var wsh = _wshShellFactory.CreateWshShell();
            // CreateShortcut returns an untyped object; the cast gives access to the shortcut
            // properties set below.
            var shortcut = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(lnkPath);
            shortcut.TargetPath = executableFullPath;
            shortcut.IconLocation = _appService.AppIconPath;
            shortcut.Arguments = "/hideexp";
            shortcut.Save();
        }
        catch (Exception ex)
        {
            _logger.Error("Failed to create startup shortcut", ex);
        }
    }
}
