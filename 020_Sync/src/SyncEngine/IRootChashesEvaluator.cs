/*
 * Answers one question: whether the root chashes currently differ.
 */
using Common.DB.Models;

namespace Sync.SyncEngine
{
    public interface IRootChashesEvaluator
    {
        bool HasDifferentRootChashes();
    }
}
