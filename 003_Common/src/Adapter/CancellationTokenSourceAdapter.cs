/*
 * Is itself a CancellationTokenSource, so it is a real source; the explicit interface members just
 * forward to the base.
 */
using System.Threading;

namespace Common.Adapter;

public class CancellationTokenSourceAdapter : CancellationTokenSource, ICancellationTokenSource
{
    void ICancellationTokenSource.Cancel()
    {
        base.Cancel();
    }

    CancellationToken ICancellationTokenSource.Token => base.Token;

    bool ICancellationTokenSource.IsCancellationRequested => base.IsCancellationRequested;
}
