/*
 * Lazily opens one SQLite connection per manager instance, caches it, and shares it with every
 * caller, guarded by a lock. Connection() creates a new one through CreateConnection when none is
 * cached or the cached one reports closed. CreateConnection builds the file path, asks the factory
 * for a connection with an 11-second busy timeout, and switches it to WAL journaling before
 * returning it. The path is the repositories folder, optionally with the current user's account as
 * a subfolder, then the database name. Dispose closes and drops the cached connection under the
 * same lock, so a later Connection() opens a fresh one.
 */
using Common.Adapter;
using Common.Services.AppService;
using Common.UserManagement;
using SQLite.DatabaseAdapter;

namespace Core.DB;

public class DbConnectionManager : IDbConnectionManager
{
    private enum JournalMode
    {
        Delete,
        Truncate,
        Persist,
        Memory,
        Wal,
        Off
    }

    /// <summary>
    /// Every connection this class creates gets WAL; the other enum members are reachable only
    /// through SetJournalMode.
    /// </summary>
    private const JournalMode DefaultJournalMode = JournalMode.Wal;

    private readonly IAppService _appService;
    private readonly IUserCache _userCache;
    private readonly IPath _path;
    private readonly string _dbName;
    private readonly bool _perUser;

    private static readonly TimeSpan DefaultBusyTimeout = TimeSpan.FromSeconds(11);

    private readonly IDatabaseConnectionFactory _databaseConnectionFactory;

    /// <summary>
    /// Null before first use and after Dispose; read and replaced only while holding _syncObject.
    /// </summary>
    private IDatabaseConnection? _connectionInstance;

    private readonly object _syncObject = new();

    public DbConnectionManager(IUserCache user, IAppService appService, string dbName, bool perUser,
        IDatabaseConnectionFactory databaseConnectionFactory, IPath path)
    {
        _userCache = user;
        _appService = appService;
        _dbName = dbName;
        _perUser = perUser;
        _databaseConnectionFactory = databaseConnectionFactory;
        _path = path;
    }

    public IDatabaseConnection Connection()
    {
        lock (_syncObject)
        {
            // A closed cached connection is replaced by a brand-new one rather than reopened.
            if (_connectionInstance == null || !_connectionInstance.IsOpen)
            {
                _connectionInstance = CreateConnection();
            }

            return _connectionInstance;
        }
    }

    private IDatabaseConnection CreateConnection()
    {
        var dbPath = GetFullDbPath();

        var connection = _databaseConnectionFactory.CreateDefaultConnection(dbPath, DefaultBusyTimeout);

        SetJournalMode(connection, DefaultJournalMode);

        return connection;
    }

    private static void SetJournalMode(IDatabaseConnection databaseConnection, JournalMode journalMode)
    {
        // always run sqlite commands in upper case. some database adapters are case sensitive
        switch (journalMode)
        {
            case JournalMode.Delete:
                databaseConnection.ExecuteScalar<string>("PRAGMA journal_mode=DELETE");
                break;
            case JournalMode.Truncate:
                databaseConnection.ExecuteScalar<string>("PRAGMA journal_mode=TRUNCATE");
                break;
            case JournalMode.Persist:
                databaseConnection.ExecuteScalar<string>("PRAGMA journal_mode=PERSIST");
                break;
            case JournalMode.Memory:
                databaseConnection.ExecuteScalar<string>("PRAGMA journal_mode=MEMORY");
                break;
            case JournalMode.Wal:
                databaseConnection.ExecuteScalar<string>("PRAGMA journal_mode=WAL");
                break;
            case JournalMode.Off:
                databaseConnection.ExecuteScalar<string>("PRAGMA journal_mode=OFF");
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(journalMode), journalMode, null);
        }
    }

    /// <summary>
    /// Evaluated on every CreateConnection, so a per-user manager uses whichever user is current
    /// when a connection is opened. Example: folder R, account a and name n give Combine(Combine(R,
    /// a), n); without per-user it is Combine(R, n).
    /// </summary>
    public virtual string GetFullDbPath()
    {
        var path = _perUser
            ? _path.Combine(_appService.LocalApplicationDataRepositoriesFolderPath, _userCache.GetCurrentUser().Account)
            : _appService.LocalApplicationDataRepositoriesFolderPath;

        return _path.Combine(path, _dbName);
    }

    public void Dispose()
    {
        lock (_syncObject)
        {
            if (_connectionInstance != null)
            {
                _connectionInstance.Close();
                _connectionInstance.Dispose();
                _connectionInstance = null;
                GC.SuppressFinalize(this);
            }
        }
    }
}
