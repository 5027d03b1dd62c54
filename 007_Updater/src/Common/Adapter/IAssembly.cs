/*
 * Exposes only the Location file path of an assembly behind an interface.
 */
namespace Updater.Common.Adapter
{
    public interface IAssembly
    {
        string Location { get; }
    }
}
