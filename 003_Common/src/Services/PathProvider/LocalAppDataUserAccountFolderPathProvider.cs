using System.IO;
using Common.UserManagement;

namespace Common.Services.PathProvider
{
    /// <summary>
    /// The current account's folder in the Data folder, where its databases and files live. Needs
    /// a current user.
    /// </summary>
    public class LocalAppDataUserAccountFolderPathProvider : ILocalAppDataUserAccountFolderPathProvider
    {
        private readonly ILocalAppDataRepositoriesFolderPathProvider _repositoriesFolderPathProvider;
        private readonly IUserCache _userCache;

        public LocalAppDataUserAccountFolderPathProvider(ILocalAppDataRepositoriesFolderPathProvider repositoriesFolderPathProvider, IUserCache userCache)
        {
            _repositoriesFolderPathProvider = repositoriesFolderPathProvider;
            _userCache = userCache;
        }

        public string FolderName => _userCache.GetCurrentUser().Account;
        public string FolderPath => _repositoriesFolderPathProvider.FullPathOf(FolderName);
        public string FullPathOf(string subPath) => Path.Combine(FolderPath, subPath);
    }
}
