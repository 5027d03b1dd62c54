/*
 * Creates a new, empty accumulating buffer with the given size limit on each call.
 */
namespace Sync.Services;

public class AccumulatingBufferFactory : IAccumulatingBufferFactory
{
    public IAccumulatingBuffer Create(long maxBufferSize)
    {
        return new AccumulatingBuffer(maxBufferSize);
    }
}
