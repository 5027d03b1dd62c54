/*
 * CreateCallback returns a string-to-Task<string> function for a port, the same shape that
 * ICrypto.WrapUxStartup accepts.
 */
namespace App.Core.HubCommunication.LifetimeManagement
{
    public interface IUxStart
    {
        Func<string, Task<string>> CreateCallback(int port);

        String MainModuleFileName();
    }
}
