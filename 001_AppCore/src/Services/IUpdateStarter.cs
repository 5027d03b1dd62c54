/*
 * Starts executing an update through a single parameterless call.
 */
namespace App.Core.Services;

public interface IUpdateStarter
{
    void ExecuteUpdate();
}
