// Stands in for SHDocVw, the COM type library of the Windows shell's open windows
// (Interop.SHDocVw from shdocvw.dll), which exists only on Windows. Only the members 004_Core
// calls: the list of open shell windows, each with its location and the program hosting it.
// No Windows shell runs here, so the list holds no window.
using System.Collections;

namespace SHDocVw;

public class ShellWindows : IEnumerable
{
    private readonly List<InternetExplorer> _windows = [];

    public int Count => _windows.Count;

    public IEnumerator GetEnumerator() => _windows.GetEnumerator();
}

/// <summary>
/// One open shell window: the URL it shows (file:/// for a folder) and the full path of the
/// program that hosts it.
/// </summary>
public class InternetExplorer
{
    public string LocationURL { get; init; }
    public string FullName { get; init; }
}
