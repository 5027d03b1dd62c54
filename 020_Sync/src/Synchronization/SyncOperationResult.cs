/*
 * Carries the outcome of one sync operation: whether the member changed, whether pass 1 or
 * recursion into children is skipped, an optional execution result and the ApiMember involved.
 */
using Common.DB.Models;
using Common.Enumerations;
using Common.Extensions;

namespace Sync.Synchronization
{
    public class SyncOperationResult
    {
        public bool IsMemberModified { get; set; }

        public bool SkipSyncPass1 { get; set; }

        public OperationExecutionResult? OperationExecutionResult { get; set; }

        public bool SkipRecursiveCallForChildren { get; set; }

        public ApiMember? ApiMember { get; set; }
    }
}
