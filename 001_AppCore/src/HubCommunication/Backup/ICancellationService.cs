/*
 * Hands out a CancellationToken for a uuid string; Cancel takes that same uuid.
 */
namespace App.Core.HubCommunication.Backup
{
    public interface ICancellationService
    {
        CancellationToken RegisterCancellationToken(string uuid);

        void Cancel(string uuid);
    }
}
