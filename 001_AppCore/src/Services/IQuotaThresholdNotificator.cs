/*
 * One parameterless void call.
 */
namespace App.Core.Services
{
    public interface IQuotaThresholdNotificator
    {
        void NotifyIfThresholdExceeded();
    }
}
