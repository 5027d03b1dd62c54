/*
 * Contract for checking whether a multifolder is disconnected and for removing it, with both calls
 * synchronous.
 */
using MultifolderFeature.Common.Model;

namespace MultifolderFeature.Sync.Persistence
{
    public interface IMultifolderLocalConnection
    {
        public bool IsDisconnected(IMultifolder multifolder);

        public void Remove(IMultifolder multifolder);
    }
}
