/*
 * Wraps thread sleeping, taking the pause in milliseconds.
 */
namespace Updater.App.Adapter
{
    public interface IThread
    {
        void Sleep(int millisecondsTimeout);
    }
}
