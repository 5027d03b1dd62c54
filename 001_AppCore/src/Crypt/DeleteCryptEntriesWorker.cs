/*
 * Wraps a batch deletion of local containers as a progress-dialog job; DeletionResult stays null,
 * and HasDeletionResult false, until Work has finished deleting the list given at construction.
 */
using System;
using System.Collections.Generic;
using App.Core.ProgressDialog;
using Core.Models;

namespace App.Core.Crypt;

public class DeleteCryptEntriesWorker : IDeleteCryptEntriesWorker, IProgressDialogWorker
{
    public ILocalContainerDeleterResult DeletionResult { get; set; }

    private readonly ILocalContainerDeleter _localContainerDeleter;

    private readonly IList<ContainerDeletionInfo> _containers;

    public bool HasDeletionResult => DeletionResult != null;

    public DeleteCryptEntriesWorker(ILocalContainerDeleter localContainerDeleter, IList<ContainerDeletionInfo> containers)
    {
        _localContainerDeleter = localContainerDeleter;
        _containers = containers;
    }

    public void Work(IProgress<int> progress)
    {
        // Set before Delete, since the deleter reports progress from inside its loop.
        _localContainerDeleter.Progress = progress;
        DeletionResult = _localContainerDeleter.Delete(_containers);
    }
}
