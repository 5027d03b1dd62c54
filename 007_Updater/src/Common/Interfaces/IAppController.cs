/*
 * Declares Run, the single entry point an app controller exposes.
 */
namespace Updater.Common.Interfaces
{
    public interface IAppController
    {
        void Run();
    }
}
