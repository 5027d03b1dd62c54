/*
 * Mostly bool queries about initial sync, consent and resync, plus two void calls for preparing
 * and finishing.
 */
using Common.Enumerations;

namespace App.Core.Services
{
    public interface IInitialSyncHandler
    {
        bool RequiresInitialSync(bool isNewUser);

        bool NeedsReSync(SyncFolderState syncFolderState);

        bool HasConsented();

        void PrepareInitialSync();

        void FinishInitialSync();

        bool IsInitialSyncDone();
    }
}
