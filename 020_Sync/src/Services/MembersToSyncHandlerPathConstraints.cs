/*
 * Tests whether one path is the same as, or a folder above, another path, using plain
 * case-sensitive string comparison with no normalisation.
 */
using System.IO;

namespace Sync.Services
{
    public class MembersToSyncHandlerPathConstraints
    {
        public bool Contains(string containingPath, string containedPath) =>
            AreEqualPaths(containingPath, containedPath) ||
            IsSuperPathOf(containingPath, containedPath);
        
        private static bool IsSuperPathOf(string superPath, string subPath)
        {
            // Appending the separator keeps siblings apart: 'C:\A' becomes 'C:\A\', which 'C:\A\x'
            // starts with but 'C:\AB\x' does not.
            superPath = EnsureSuperPathEndsWithSlash(superPath);
            return subPath.StartsWith(superPath);
        }

        private static string EnsureSuperPathEndsWithSlash(string superPath) => 
            superPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? superPath : superPath + Path.DirectorySeparatorChar;

        private static bool AreEqualPaths(string path1, string path2) => 
            path1.Equals(path2);
    }
}
