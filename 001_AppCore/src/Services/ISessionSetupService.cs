/*
 * Sets up session state on login, with a flag for a new user, and again on resync.
 */
using App.Core.CrossAppIPC;
using Common;
using Common.Enumerations;
using Common.Infrastructure;
using Common.Logging;
using Common.WebDav;
using Crypt;

namespace App.Core.Services;

public interface ISessionSetupService
{
    void SetupOnLogin(bool isNewUser);
    void SetupOnResync();
}
