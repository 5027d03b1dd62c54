/*
 * Tears down a session; its only operation disposes the database connections.
 */
using Common;
using Common.Enumerations;
using Common.Infrastructure;
using Common.WebDav;
using Crypt;
using Windows.Common;

namespace App.Core.Services;

public interface ISessionTearDownService
{
    void DisposeDatabaseConnections();
}
