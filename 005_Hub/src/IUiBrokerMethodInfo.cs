/*
 * Contract for a callable method handle, invoked with or without hub message data.
 */
using Common.Infrastructure;
using Hub.Common.MessageData;
using System.Threading.Tasks;

namespace Hub
{
    [NoIocRegistrationRequired]
    public interface IUiBrokerMethodInfo
    {
        Task Invoke(IHubMessageData data);
        Task Invoke();
    }
}
