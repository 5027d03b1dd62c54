using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Common.Services.SystemPathBuilder
{
    public class SystemPathBuilder : ISystemPathBuilder
    {
        // Not verified: off Windows the folder (~/.local/share) may not exist yet on a first start,
        // and a verified look-up then answers "", which would put the app's data in the working directory.
        private static string LocalApplicationData => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
        private static string UserProfile => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        public string GetLocalApplicationFolder(string appName) => Path.Combine(LocalApplicationData, appName);

        /// <summary>
        /// The app's local application data folder in each user profile beside the current one
        /// (the current one included) where that folder exists.
        /// </summary>
        public IEnumerable<string> GetAllLocalApplicationFolders(string appName)
        {
            var profilesFolder = Path.GetDirectoryName(UserProfile);
            var relativeLocalAppData = Path.GetRelativePath(UserProfile, LocalApplicationData);
            if (string.IsNullOrEmpty(profilesFolder) || !Directory.Exists(profilesFolder))
            {
                return Enumerable.Empty<string>();
            }

            return Directory.EnumerateDirectories(profilesFolder)
                .Select(profile => Path.Combine(profile, relativeLocalAppData, appName))
                .Where(Directory.Exists)
                .ToList();
        }

        public string ProgramFilesInstallationFolderPath(string appName) => Path.Combine(ProgramFilesPath(), appName);

        public string ProgramFilesPath() => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
    }
}
