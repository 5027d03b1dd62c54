/*
 * Progress dialog worker deleting crypt entries; HasDeletionResult tells whether DeletionResult is
 * set.
 */
using Core.Models;

namespace App.Core.Crypt
{
    public interface IDeleteCryptEntriesWorker : ProgressDialog.IProgressDialogWorker
    {
        ILocalContainerDeleterResult DeletionResult { get; }
        bool HasDeletionResult { get; }
    }
}
