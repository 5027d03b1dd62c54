/*
 * Collects containers whose deletion failed; HasFailedDeletions tells whether AddFailedDeletion
 * added any.
 */
using Common.Infrastructure;
using Core.Models;

namespace App.Core.Crypt
{
    [NoIocRegistrationRequired]
    public interface ILocalContainerDeleterResult
    {
        IList<ContainerDeletionInfo> FailedDeletions { get; }
        bool HasFailedDeletions { get; }

        void AddFailedDeletion(ContainerDeletionInfo container);
    }
}
