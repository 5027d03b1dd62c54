/*
 * One awaitable call with no arguments and no result value.
 */
namespace App.Core.IPC
{
    public interface IIpcFailureHandler
    {
        Task Handle();
    }
}
