/*
 * Wraps a set of error paths for lookup; Contains returns false for null, empty or whitespace
 * paths without searching, and otherwise tests exact membership in the stored paths.
 */
using System.Collections.Generic;
using System.Linq;

namespace App.Core.HubCommunication.Synchronization
{
    internal class ErrorPathCollection
    {
        private readonly IReadOnlyCollection<string> _errorPaths;

        public ErrorPathCollection(IReadOnlyCollection<string> errorPaths)
        {
            _errorPaths = errorPaths;
        }

        public bool Contains(string path)
        {
            return !string.IsNullOrWhiteSpace(path)
                && _errorPaths.Contains(path);
        }
    }
}
