/*
 * Push adds byte chunks, IsFull reports whether capacity is reached, and PopWholeBuffer returns
 * the accumulated bytes as one array. The factory sets the capacity through a long maxBufferSize.
 */
using Common.Infrastructure;

namespace Sync.Services
{
    [NoIocRegistrationRequired]
    public interface IAccumulatingBuffer
    {
        public void Push(byte[] chunk);
        public bool IsFull();
        byte[] PopWholeBuffer();
    }

    public interface IAccumulatingBufferFactory
    {
        IAccumulatingBuffer Create(long maxBufferSize);
    }
}
