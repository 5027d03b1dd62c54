/*
 * Holds the two excluded paths for the current user: the ".fenbenix" folder under the local alias
 * folder and its remote form "root/users/<alias>/.fenbenix". It answers exact-match lookups after
 * a trailing delimiter is removed.
 */
using System.Collections.Generic;
using System.IO;
using Common.UserManagement;
using Sync.Synchronization;

namespace Sync.Services
{
    public class ExclusionBlacklist : IExclusionBlacklist
    {
        private readonly List<string> _excludedPaths;

        public ExclusionBlacklist(InMemoryUser currentInMemoryUser)
        {
            var user = currentInMemoryUser;

            // Both strings are computed once here, so this instance does not see later changes to
            // the user's alias or folder path.
            _excludedPaths = new List<string> { GetExcludedLocalPath(user.CurrentAliasFolderPath), GetExcludedApiPath(user.Alias) };
        }

        public bool IsExcludedByCertainPath(string path)
        {
            // A trailing '/' or local separator is trimmed before lookup, so
            // "root/users/a/.fenbenix/" matches "root/users/a/.fenbenix". Apart from that,
            // List.Contains compares strings exactly and case-sensitively.
            var pathWithoutTrailingDelimiter = path;

            if (path.EndsWith("/"))
            {
                pathWithoutTrailingDelimiter = EnsureNoTrailingApiSlash(path);
            }

            if (path.EndsWith(Path.DirectorySeparatorChar))
            {
                pathWithoutTrailingDelimiter = EnsureNoTrailingLocalSlash(path);
            }

            return _excludedPaths.Contains(pathWithoutTrailingDelimiter);
        }

        /// <summary>
        /// The constructor passes the alias folder path here, not the bare alias.
        /// </summary>
        private static string GetExcludedLocalPath(string alias)
        {
            return Path.Combine(alias, ".fenbenix");
        }

        private static string GetExcludedApiPath(string alias)
        {
            return "root/users/" + alias + "/.fenbenix";
        }

        private static string EnsureNoTrailingLocalSlash(string localPath)
        {
            return localPath.TrimEnd(Path.DirectorySeparatorChar);
        }

        private static string EnsureNoTrailingApiSlash(string apiPath)
        {
            return apiPath.TrimEnd('/');
        }
    }
}
