/*
 * Declares a factory that produces ICancellationTokenSource objects through its New method.
 */
namespace Common.Adapter
{
    public interface ICancellationTokenSourceFactory
    {
        ICancellationTokenSource New();
    }
}
