/*
 * An API path whose RootFolderPath stores the parent directory of the path it is given, not the
 * path itself.
 */
using System.IO;
using Sync;

namespace MultifolderFeature.Sync.Sync
{
    public class MultifolderApiPath : ApiPath
    {
        private string _rootFolderPath;

        public override string RootFolderPath
        {
            get => _rootFolderPath;
            set
            {
                // For example, "C:\Sync\Projects" becomes "C:\Sync". A value with no separator
                // gives LastIndexOf -1, and Substring then throws ArgumentOutOfRangeException.
                var multifolderRootPath = value.Substring(0, value.LastIndexOf(Path.DirectorySeparatorChar));
                _rootFolderPath = multifolderRootPath;
            }
        }
    }
}
