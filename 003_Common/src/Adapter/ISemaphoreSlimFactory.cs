/*
 * Creates ISemaphoreSlim instances with the given initial count of available slots.
 */
namespace Common.Adapter
{
    public interface ISemaphoreSlimFactory
    {
        ISemaphoreSlim CreateSemaphoreSlim(int initialCount);
    }
}
