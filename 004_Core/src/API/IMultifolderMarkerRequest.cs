using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.API
{
    /// <summary>
    /// Marks root folders as synced folders on the service, and removes that mark.
    /// </summary>
    public interface IMultifolderMarkerRequest
    {
        /// <summary>
        /// Unmarking selected root folder as a multifolder.
        /// </summary>
        /// <param name="apiPath">Path of the root folder to unmark.</param>
        Task<bool> Unmark(string apiPath);

        /// <summary>
        /// Unmarking multiple root folders as multifolders.
        /// </summary>
        /// <param name="apiPaths">List of paths of the root folders to unmark.</param>
        Task Unmark(List<string> apiPaths);

        /// <summary>
        /// Marking selected root folder as a multifolder.
        /// </summary>
        /// <param name="apiPath">Path of the root folder to mark.</param>
        Task Mark(string apiPath);
    }
}
