/*
 * Starts and stops one sync process; implementations need no IoC registration.
 */
using Common.Infrastructure;

namespace App.Core.SyncProcessManagement;

[NoIocRegistrationRequired]
public interface ISyncProcess
{
    void Start();
    void Stop();
}
