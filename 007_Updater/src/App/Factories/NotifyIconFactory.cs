/*
 * Returns a new NotifyIconAdapter as an INotifyIcon on each call.
 */
using Updater.App.Adapter;

namespace Updater.App.Factories
{
    public class NotifyIconFactory : INotifyIconFactory
    {
        public INotifyIcon New()
        {
            return new NotifyIconAdapter();
        }
    }
}
