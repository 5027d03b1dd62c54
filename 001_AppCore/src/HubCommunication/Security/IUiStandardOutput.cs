/*
 * Waits asynchronously on an IProcess and yields a client key string.
 */
using Common.Adapter;

namespace App.Core.HubCommunication.Security
{
    public interface IUiStandardOutput
    {
        Task<string> WaitForUiClientKeyAsync(IProcess process);
    }
}
