/*
 * Each call creates an unnamed mutex that no thread owns yet.
 */
using System.Threading;

namespace Common.Adapter;

public class MutexFactory : IMutexFactory
{
    public IMutex CreateMutex()
    {
        return new MutexAdapter(new Mutex());
    }
}
