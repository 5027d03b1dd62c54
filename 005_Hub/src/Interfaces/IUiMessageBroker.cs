/*
 * Combines both message directions and adds a call to reject a connection.
 */
using System.Threading.Tasks;

namespace Hub.Interfaces
{
    public interface IUiMessageBroker : IAppToUiMethods, IUiToAppMethods
    {
        Task RejectConnection();
    }
}
