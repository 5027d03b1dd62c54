/*
 * Gives the repositories folder path taken from the app service, its last segment as a folder
 * name, and paths below that folder.
 */
using System.IO;
using Common.Services.AppService;

namespace Common.Services.PathProvider
{
    /// <summary>
    /// The app's Data folder below its local application data folder.
    /// </summary>
    public class LocalAppDataRepositoriesFolderPathProvider : ILocalAppDataRepositoriesFolderPathProvider
    {
        private readonly IAppService _appService;

        public LocalAppDataRepositoriesFolderPathProvider(IAppService appService)
        {
            _appService = appService;
        }

        public string FolderName => Path.GetFileName(FolderPath);
        public string FolderPath => _appService.LocalApplicationDataRepositoriesFolderPath;
        /// <summary>
        /// Path.Combine returns subPath unchanged when it is rooted, so FullPathOf(@"C:\x") gives
        /// C:\x rather than a path inside the folder.
        /// </summary>
        public string FullPathOf(string subPath) => Path.Combine(FolderPath, subPath);
    }
}
