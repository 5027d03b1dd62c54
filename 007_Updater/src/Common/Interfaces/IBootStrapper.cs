/*
 * Declares BootStrap, a single parameterless startup step.
 */
namespace Updater.Common.Interfaces
{
    public interface IBootStrapper
    {
        void BootStrap();
    }
}
