namespace App.Core.Adapter;

/// <summary>
/// Late-bound COM object of the "WScript.Shell" class; where Windows Script Host is not (any
/// system but Windows) the creation throws.
/// </summary>
public class WshShellFactory : IWshShellFactory
{
    public dynamic CreateWshShell()
    {
        return Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", throwOnError: true)!);
    }
}
