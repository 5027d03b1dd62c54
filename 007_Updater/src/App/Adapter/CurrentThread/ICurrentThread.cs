/*
 * Exposes the current thread's UI culture for reading and setting.
 */
using System.Globalization;

namespace Updater.App.Adapter.CurrentThread
{
    public interface ICurrentThread
    {
        CultureInfo CurrentUICulture { get; set; }
    }
}
