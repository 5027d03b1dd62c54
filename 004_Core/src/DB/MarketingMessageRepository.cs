/*
 * Stores Notification rows in notification.db, a database separate from sync.db, and answers
 * whether a row with a given NotificationId exists. It locks on its own object rather than the
 * sync lock. If the table cannot be created, the database file is deleted.
 */
using System;
using System.Linq;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;

namespace Core.DB;

public sealed class MarketingMessageRepository(ILogger logger, INotificationDbConnectionManager notificationDbConnectionManager, IFile file)
    : Repository<Notification>(logger,
        notificationDbConnectionManager), IMarketingMessageRepository
{
    private readonly IFile _file = file;
    /// <summary>
    /// A new object per instance, so base-class locking here never waits on the sync repositories
    /// and they never wait on it.
    /// </summary>
    protected override object Locker { get; } = new();

    public void InitializeDatabase()
    {
        try
        {
            DbConnectionManager.Connection().CreateTable<Notification>();
        }
        catch (Exception e)
        {
            Log.Error("Failed to create database notification.db.", e);
            if (System.IO.File.Exists(GetFullDbPath()))
            {
                // Removes the whole notification.db file so a later start creates it again.
                _file.Delete(GetFullDbPath());
            }
        }
    }

    private string GetFullDbPath()
    {
        return DbConnectionManager.GetFullDbPath();
    }

    /// <summary>
    /// Runs without taking Locker. Query failures are logged and rethrown, never turned into false.
    /// </summary>
    public bool HasMarketingMessageWithId(long notificationId)
    {
        try
        {
            return DbConnectionManager.Connection()
                .Table<Notification>()
                .Any(x => x.NotificationId == notificationId);
        }
        catch (Exception e)
        {
            Log.Error("Failed get HasNotificationWithId({0}) for notification.db.", notificationId, e);
            throw;
        }
    }
}
