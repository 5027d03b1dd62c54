/*
 * Returns a new, uncancelled source on every call.
 */
namespace Common.Adapter;

public class CancellationTokenSourceFactory : ICancellationTokenSourceFactory
{
    public ICancellationTokenSource New()
    {
        return new CancellationTokenSourceAdapter();
    }
}
