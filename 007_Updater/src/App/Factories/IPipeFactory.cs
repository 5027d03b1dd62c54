/*
 * Supplies the IUpdateServiceExecuter channel through which update work is requested from the
 * service.
 */
using Updater.Common.Services;

namespace Updater.App.Factories
{
    public interface IPipeFactory
    {
        IUpdateServiceExecuter GetChannel();
    }
}
