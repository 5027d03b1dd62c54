/*
 * Supplies a fixed quota threshold of 1024 × 1024 × 100 = 104,857,600 bytes.
 */
namespace App.Core.Services
{
    public class QuotaThresholdProvider : IQuotaThresholdProvider
    {
        public long QuotaThresholdInBytes => 1024 * 1024 * 100;
    }
}
