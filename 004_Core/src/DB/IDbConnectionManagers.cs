namespace Core.DB;

/// <summary>
/// The connection to each database file, told apart by type so each repository gets its own.
/// </summary>
public interface ISyncDbConnectionManager : IDbConnectionManager
{
}

public interface IUserDbConnectionManager : IDbConnectionManager
{
}

public interface INotificationDbConnectionManager : IDbConnectionManager
{
}

public interface IWebDavConfigDbConnectionManager : IDbConnectionManager
{
}
