/*
 * Deletes a list of local containers one at a time through the single-container deleter. Every
 * container whose deletion throws goes into a fresh result object, and the loop does not stop.
 * After each container, percent done goes to the optional Progress reporter.
 */
using System;
using System.Collections.Generic;
using Core.Models;

namespace App.Core.Crypt;

public class LocalContainerDeleter : ILocalContainerDeleter
{
    public IProgress<int> Progress { get; set; }
    private readonly ILocalContainerDeleterResultFactory _localContainerDeleterResultFactory;
    private readonly ILocalSingleContainerDeleter _localSingleContainerDeleter;
    public LocalContainerDeleter(ILocalContainerDeleterResultFactory localContainerDeleterResultFactory, ILocalSingleContainerDeleter localSingleContainerDeleter)
    {
        _localContainerDeleterResultFactory = localContainerDeleterResultFactory;
        _localSingleContainerDeleter = localSingleContainerDeleter;
    }
    public ILocalContainerDeleterResult Delete(IList<ContainerDeletionInfo> containers)
    {
        var localContainerDeleterResult = _localContainerDeleterResultFactory.CreateLocalContainerDeletionResult();

        for (var i = 0; i < containers.Count; i++)
        {
            var container = containers[i];
            TryDelete(container, localContainerDeleterResult);
            Progress?.Report(CalculateProgress(containers, i));
        }

        return localContainerDeleterResult;
    }

    private static int CalculateProgress(IList<ContainerDeletionInfo> containers, int i)
    {
        // Integer percent of containers handled so far: with 3 containers, i = 0, 1, 2 gives 33,
        // 66, 100, so the last one always reports 100.
        return 100 * (i + 1) / containers.Count;
    }

    private void TryDelete(ContainerDeletionInfo container, ILocalContainerDeleterResult localContainerDeletionResult)
    {
        try
        {
            _localSingleContainerDeleter.Delete(container);
        }
        catch
        {
            localContainerDeletionResult.AddFailedDeletion(container);
        }
    }
}
