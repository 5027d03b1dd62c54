/*
 * An action runs asynchronously against a HubActionChannel, the same type
 * IInitialSyncStepFactory.BuildContext accepts.
 */
namespace App.Core.HubCommunication.SignalRBoilerplate
{
    public interface IHubAction
    {
        Task Execute(HubActionChannel channel);
    }
}
