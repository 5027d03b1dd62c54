using Common;
using Common.API;
using Common.Enumerations;
using Common.Infrastructure;
using Common.Logging.InternalTracing;
using Common.Transfer;
using Common.WebDav;
using Crypt;
using Windows.Common;

namespace App.Core.Services;

public interface ISessionTearDownService
{
    void DisposeDatabaseConnections();
}
