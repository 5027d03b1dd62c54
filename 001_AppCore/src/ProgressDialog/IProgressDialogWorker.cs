/*
 * The worker reports int progress through IProgress<int> and returns nothing.
 */
using Common.Infrastructure;

namespace App.Core.ProgressDialog
{
    [NoIocRegistrationRequired]
    public interface IProgressDialogWorker
    {
        void Work(IProgress<int> progress);
    }
}
