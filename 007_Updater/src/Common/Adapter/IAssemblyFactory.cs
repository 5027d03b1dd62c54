/*
 * Returns the executing assembly wrapped as IAssembly, so its location can be read.
 */
namespace Updater.Common.Adapter
{
    public interface IAssemblyFactory
    {
        IAssembly GetExecutingAssembly();
    }
}
