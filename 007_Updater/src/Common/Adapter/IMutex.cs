/*
 * Wraps a named mutex: Create returns a wrapper for the mutex, and Close ends its use.
 */
namespace Updater.Common.Adapter
{
    public interface IMutex
    {
        IMutex Create(bool initiallyOwned, string name);
        void Close();
    }
}
