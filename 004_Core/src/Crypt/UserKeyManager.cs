using System.ComponentModel;
using Common.Adapter;
using Common.Logging;
using Common.UserManagement;
using Crypt;

namespace Core.Crypt;

/// <summary>
/// Holds the current user's key pair in memory, loaded from the key file with the key password the
/// user stored. Without a file or a password there is no key.
/// </summary>
public class UserKeyManager : IUserKeyManager
{
    private readonly IUserKeyPathProvider _userKeyPathProvider;
    private readonly IUserKeyImporter _userKeyImporter;
    private readonly IUserCache _userCache;
    private readonly IFile _file;
    private readonly ILogger _logger;
    private UserKey _userKey;

    public UserKeyManager(IUserKeyPathProvider userKeyPathProvider, IUserKeyImporter userKeyImporter, IUserCache userCache,
        IFile file, ILogger logger)
    {
        _userKeyPathProvider = userKeyPathProvider;
        _userKeyImporter = userKeyImporter;
        _userCache = userCache;
        _file = file;
        _logger = logger;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public UserKey UserKey
    {
        get => _userKey;
        set
        {
            _userKey = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserKey)));
        }
    }

    public bool HasUserKey => UserKey != null;

    public byte[] UserKeyFileBytes { get; set; }

    public void Initialize() => ReloadUserKeyData();

    /// <summary>
    /// A key file the stored password does not open leaves no key in memory.
    /// </summary>
    public void ReloadUserKeyData()
    {
        var filePath = _userKeyPathProvider.FilePath;
        if (!_userCache.TryGetCurrentUser(out var user) || string.IsNullOrEmpty(user.UserKeyPassword) || !_file.Exists(filePath))
        {
            UnsetUserKeyInMemory();
            return;
        }

        try
        {
            var bytes = _file.ReadAllBytes(filePath);
            UserKey = _userKeyImporter.ImportKeyPair(bytes, user.UserKeyPassword);
            UserKeyFileBytes = bytes;
        }
        catch (Exception e)
        {
            _logger.Error("Failed to load the user key", e);
            UnsetUserKeyInMemory();
        }
    }

    public void UnsetUserKeyInMemory()
    {
        UserKey = null;
        UserKeyFileBytes = null;
    }
}
