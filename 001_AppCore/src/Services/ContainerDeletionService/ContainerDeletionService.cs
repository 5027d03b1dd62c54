/*
 * Lists crypt containers from two sources and deletes a chosen set through a worker.
 * GetAllLocalContainers joins the containers the sync side reports as unsynced with those in the
 * local snapshot store, after converting the local ones to ContainerDeletionInfo. DeleteContainers
 * runs a worker from the factory, passes its progress to the caller's callback and returns the
 * failed deletions.
 */
using App.Core.Crypt;
using App.Core.IPC;
using Common.DB.Models;
using Core.DB;
using Core.Models;
using Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.Services.ContainerDeletionService;

public class ContainerDeletionService : IContainerDeletionService
{
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly ILocalSnapshotRepository _localSnapshotRepository;
    private readonly IContainerDeletionInfoConversionService _containerDeletionInfoConversionService;
    private readonly IDeleteCryptEntriesWorkerFactory _deleteCryptEntriesWorkerFactory;

    public ContainerDeletionService(
        ILocalSnapshotRepository localSnapshotRepository,
        IContainerDeletionInfoConversionService containerDeletionInfoConversionService,
        IAppToSyncCommunicator appToSyncCommunicator,
        IDeleteCryptEntriesWorkerFactory deleteCryptEntriesWorkerFactory)
    {
        _localSnapshotRepository = localSnapshotRepository;
        _containerDeletionInfoConversionService = containerDeletionInfoConversionService;
        _appToSyncCommunicator = appToSyncCommunicator;
        _deleteCryptEntriesWorkerFactory = deleteCryptEntriesWorkerFactory;
    }

    public List<ContainerDeletionInfo> GetAllLocalContainers()
    {
        var containers = _localSnapshotRepository.GetCryptContainers();
        var localContainers = _containerDeletionInfoConversionService.ConvertFromLocalMember(containers);

        // Unsynced containers come first, then local ones; Concat does not remove duplicates, so a
        // container found in both sources appears twice.
        return _appToSyncCommunicator.GetUnsyncedCryptContainerInfo()
            .Concat(localContainers)
            .ToList();
    }

    public IList<ContainerDeletionInfo> DeleteContainers(List<ContainerDeletionInfo> containersToDelete, Action<int> onProgressChanged)
    {
        // Progress<int> raises ProgressChanged through the SynchronizationContext captured when it
        // is created, so the callback may run on that context and after Work has returned.
        var progress = new Progress<int>();
        progress.ProgressChanged += (_, completion) =>
        {
            onProgressChanged.Invoke(completion);
        };

        var worker = _deleteCryptEntriesWorkerFactory.CreateDeleteCryptEntriesWorker(containersToDelete);
        worker.Work(progress);

        // Null when the worker has no DeletionResult, so callers must handle null as well as an
        // empty list.
        return worker.DeletionResult?.FailedDeletions;
    }
}
