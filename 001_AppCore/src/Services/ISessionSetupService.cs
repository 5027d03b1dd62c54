using App.Core.CrossAppIPC;
using App.Core.CrossAppIPC.ICrossAppHostServiceHandlers;
using Common;
using Common.Enumerations;
using Common.Helpers;
using Common.Infrastructure;
using Common.Logging;
using Common.Logging.InternalTracing;
using Common.WebDav;
using Crypt;
using Hub.Common.Factory;

namespace App.Core.Services;

public interface ISessionSetupService
{
    /// <summary>
    /// isNewUser selects first-login setup as opposed to setup for an existing user.
    /// </summary>
    void SetupOnLogin(bool isNewUser);
    void SetupOnResync();
}
