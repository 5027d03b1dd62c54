/*
 * One parameterless void Execute call.
 */
namespace App.Core.Services
{
    public interface IFactoryResetForCurrentUser
    {
        void Execute();
    }
}
