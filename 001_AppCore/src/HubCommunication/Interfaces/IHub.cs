/*
 * Declares the hub server contract: it starts on a given port, sends App2Ui messages with or
 * without an IHubMessageData payload, and invokes IHubAction types by generic parameter, also with
 * or without data.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Interfaces
{
    /// <summary>
    /// Handlers take whether a client connection exists and return a Task; ISingleConnectionManager
    /// exposes an event of this type.
    /// </summary>
    public delegate Task ClientConnectionChanged(bool hasConnection);

    public interface IHub
    {
        void StartupServer(int freePort);
        Task SendMessageAsync<T>(HubMessageNames.App2Ui messageName, T data) where T : IHubMessageData;
        Task SendMessageAsync(HubMessageNames.App2Ui messageName);

        Task InvokeAction<THubAction>(IHubMessageData data) where THubAction : IHubAction;

        Task InvokeAction<THubAction>()
            where THubAction : IHubAction;
    }
}
