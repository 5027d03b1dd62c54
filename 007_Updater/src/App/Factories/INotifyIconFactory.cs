/*
 * Declares a factory whose New method supplies an INotifyIcon adapter.
 */
using Updater.App.Adapter;

namespace Updater.App.Factories
{
    public interface INotifyIconFactory
    {
        INotifyIcon New();
    }
}
