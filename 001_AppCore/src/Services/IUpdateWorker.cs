/*
 * Controls an update worker through a Start and Stop pair.
 */
namespace App.Core.Services;

public interface IUpdateWorker
{
    void Start();
    void Stop();
}
