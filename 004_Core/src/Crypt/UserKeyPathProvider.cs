/*
 * Gives the fixed user key file name, plus its full path in the account's local app-data folder or
 * in any given directory.
 */
using Common.Adapter;
using Common.Services.PathProvider;

namespace Core.Crypt;

public class UserKeyPathProvider : IUserKeyPathProvider
{
    private readonly ILocalAppDataUserAccountFolderPathProvider _localAppDataUserAccountFolderPathProvider;
    private readonly IPath _path;

    public UserKeyPathProvider(ILocalAppDataUserAccountFolderPathProvider localAppDataUserAccountFolderPathProvider, IPath path)
    {
        _localAppDataUserAccountFolderPathProvider = localAppDataUserAccountFolderPathProvider;
        _path = path;
    }

    public string FileName => "userkey.k";
    /// <summary>
    /// The path is rebuilt on each read from the provider, so it reflects the account folder at
    /// that time.
    /// </summary>
    public string FilePath => _localAppDataUserAccountFolderPathProvider.FullPathOf(FileName);

    public string FilePathIn(string directoryPath) => _path.Combine(directoryPath, FileName);
}
