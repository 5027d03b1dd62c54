namespace App.Core.Adapter;

/// <summary>
/// Late-bound COM object of the "WScript.Shell" class; where Windows Script Host is not (any
/// system but Windows) the shell of the Windows host stand-in (stubs/WindowsHost).
/// </summary>
public class WshShellFactory : IWshShellFactory
{
    public dynamic CreateWshShell()
    {
        return OperatingSystem.IsWindows()
            ? Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", throwOnError: true)!)
            : new HostWshShell();
    }
}

/// <summary>
/// The Windows host stand-in's WScript.Shell, whose shortcuts are IWshRuntimeLibrary.IWshShortcut.
/// </summary>
public class HostWshShell
{
    private readonly WindowsHost.WshShell _shell = new();

    public IWshRuntimeLibrary.IWshShortcut CreateShortcut(string pathLink) => new HostWshShortcut(_shell.CreateShortcut(pathLink));

    private sealed class HostWshShortcut : IWshRuntimeLibrary.IWshShortcut
    {
        private readonly WindowsHost.WshShortcut _shortcut;

        public HostWshShortcut(WindowsHost.WshShortcut shortcut)
        {
            _shortcut = shortcut;
        }

        public string FullName => _shortcut.FullName;
        public string Arguments { get => _shortcut.Arguments; set => _shortcut.Arguments = value; }
        public string IconLocation { get => _shortcut.IconLocation; set => _shortcut.IconLocation = value; }
        public string TargetPath { get => _shortcut.TargetPath; set => _shortcut.TargetPath = value; }
        public void Save() => _shortcut.Save();
        // The vtable gaps are no methods at run time: implemented by name only, they bind to none.
        public void _VtblGap1_4() { }
        public void _VtblGap2_1() { }
        public void _VtblGap3_5() { }
    }
}
