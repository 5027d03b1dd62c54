/*
 * Starts the explorer agent, with an optional path that defaults to null, and lists file-system
 * paths to update.
 */
using System.Collections.Generic;

namespace Core.Services
{
    public interface IExplorerAgentService
    {
        void Start(string path = null);

        IList<string> GetFileSystemPathsToUpdate(string localHomePath);
    }
}
