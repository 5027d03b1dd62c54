/*
 * Collects the containers whose deletion failed into the list handed in at construction, which it
 * adds to and exposes directly; HasFailedDeletions turns true once any container has been added.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Models;
namespace App.Core.Crypt;
public class LocalContainerDeleterResult : ILocalContainerDeleterResult
{
    private readonly IList<ContainerDeletionInfo> _failedDeletions;
    public LocalContainerDeleterResult(IList<ContainerDeletionInfo> failedDeletions)
    {
        _failedDeletions = failedDeletions;
    }
    public IList<ContainerDeletionInfo> FailedDeletions => _failedDeletions;
    public bool HasFailedDeletions => FailedDeletions.Any();
    public void AddFailedDeletion(ContainerDeletionInfo container)
    {
        _failedDeletions.Add(container);
    }
}
