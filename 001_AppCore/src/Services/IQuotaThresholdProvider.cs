/*
 * One read-only long threshold in bytes.
 */
namespace App.Core.Services
{
    public interface IQuotaThresholdProvider
    {
        long QuotaThresholdInBytes { get; }
    }
}
