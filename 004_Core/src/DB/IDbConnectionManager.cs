/*
 * Hands out the full database path and a connection; it is disposable and marked as needing no IoC
 * registration.
 */
using Common.Infrastructure;
using SQLite.DatabaseAdapter;
using System;

namespace Core.DB
{
    [NoIocRegistrationRequired]
    public interface IDbConnectionManager : IDisposable
    {
        string GetFullDbPath();
        IDatabaseConnection Connection();
    }
}
