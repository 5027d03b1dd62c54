/*
 * Reports the chunk size as a long, so values beyond int range fit.
 */
namespace Core.Services
{
    public interface IChunkSizeProvider
    {
        long GetChunkSize();
    }
}
