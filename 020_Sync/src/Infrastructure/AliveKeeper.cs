/*
 * Blocks the calling thread forever, waking once a second to loop again.
 */
using System.Threading;

namespace Sync.Infrastructure
{
    public class AliveKeeper : IAliveKeeper
    {
        public void KeepAlive()
        {
            while (true)
            {
                Thread.Sleep(1000);
            }
        }
    }
}
