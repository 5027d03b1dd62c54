// Stands in for the Windows.Common adapter interface IApplication (the Windows desktop adapters are not here).
namespace Windows.Common.Adapter;

/// <summary>
/// The desktop application: its executable, its message loop, and ending or restarting it.
/// </summary>
public interface IApplication
{
    /// <summary>
    /// Raised on the loop's thread for an exception that a piece of work posted to the loop threw.
    /// Without a handler the exception ends the loop.
    /// </summary>
    event EventHandler<ThreadExceptionEventArgs> ThreadException;

    string ExecutablePath { get; }

    /// <summary>
    /// Runs the message loop on the calling thread until Exit, or until the context's ExitThread.
    /// </summary>
    void Run(IApplicationContext context);

    void Exit();

    /// <summary>
    /// Starts a new instance with this one's arguments, then ends this one's loop.
    /// </summary>
    void Restart();
}
