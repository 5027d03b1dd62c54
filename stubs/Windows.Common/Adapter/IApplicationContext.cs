// Stands in for the Windows.Common adapter interface IApplicationContext (the Windows desktop adapters are not here).
namespace Windows.Common.Adapter;

/// <summary>
/// The context a message loop runs in; ExitThread ends that loop.
/// </summary>
public interface IApplicationContext
{
    event EventHandler ThreadExit;

    void ExitThread();
}
