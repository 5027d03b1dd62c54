/*
 * Holds an API validation result, created empty, and an optional state change result.
 */
using Common.Enumerations;
using Core.Services;

namespace Sync.Synchronization
{
    public class SyncableState
    {
        public ValidationMemberResult? ApiResult { get; set; } = new();

        public SyncableStateChange? Result { get; set; }
    }
}
