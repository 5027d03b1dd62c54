using System.ComponentModel;

namespace Common.Adapter;

//This class is needed to unit test some classes
public class BackgroundWorkerFactory : IBackgroundWorkerFactory
{
    /// <summary>
    /// Each call yields a separate worker that the caller must dispose.
    /// </summary>
    public IBackgroundWorker NewBackgroundWorker()
    {
        return new BackgroundWorkerAdapter(new BackgroundWorker());
    }
}
