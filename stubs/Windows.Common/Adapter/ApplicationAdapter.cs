// Stands in for the WinForms Application class: the process has one message loop (a
// SynchronizationContext that runs posted work on the thread that called Run), and Exit and
// Restart end it; Restart first starts a new instance of this executable with the same arguments.
// As WinForms installs its context on the thread that makes the app's first window, the thread
// that makes the application (the app's main thread) gets the loop as its context.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;

namespace Windows.Common.Adapter;

public class ApplicationAdapter : IApplication
{
    // One loop per process, as WinForms' Application is static.
    private static readonly MessageLoop Loop = new();

    public event EventHandler<ThreadExceptionEventArgs> ThreadException
    {
        add => Loop.ThreadException += value;
        remove => Loop.ThreadException -= value;
    }

    public ApplicationAdapter()
    {
        if (SynchronizationContext.Current == null && !Thread.CurrentThread.IsThreadPoolThread)
        {
            SynchronizationContext.SetSynchronizationContext(Loop);
        }
    }

    public string ExecutablePath => Environment.ProcessPath;

    public void Run(IApplicationContext context)
    {
        context.ThreadExit += (_, _) => Loop.Quit();
        Loop.Run();
    }

    public void Exit() => Loop.Quit();

    public void Restart()
    {
        var startInfo = new ProcessStartInfo(ExecutablePath) { UseShellExecute = false };
        // Started as "dotnet App.dll", the process path is the dotnet host: the app's assembly
        // comes first then.
        if (Path.GetFileNameWithoutExtension(ExecutablePath) == "dotnet")
        {
            startInfo.ArgumentList.Add(Assembly.GetEntryAssembly()!.Location);
        }
        foreach (var argument in Environment.GetCommandLineArgs().Skip(1))
        {
            startInfo.ArgumentList.Add(argument);
        }
        Process.Start(startInfo);
        Exit();
    }

    private sealed class MessageLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new();

        public event EventHandler<ThreadExceptionEventArgs> ThreadException;

        public override void Post(SendOrPostCallback d, object state)
        {
            // Work posted after the loop ended is dropped, as a closed window drops its messages.
            if (!_queue.IsAddingCompleted)
            {
                try { _queue.Add((d, state)); } catch (InvalidOperationException) { }
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Once ended the loop stays ended: a Run after Exit returns at once.
        /// </summary>
        public void Run()
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                foreach (var (callback, state) in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception exception) when (ThreadException != null)
                    {
                        ThreadException(this, new ThreadExceptionEventArgs(exception));
                    }
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        public void Quit() => _queue.CompleteAdding();
    }
}
