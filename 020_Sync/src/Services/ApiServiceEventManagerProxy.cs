/*
 * Forwards each API service event unchanged to the sync-to-app communicator instead of handling it
 * here: logout with its reason, and the untrusted SSL error.
 */
using Core.API;
using Sync.IPC;

namespace Sync.Services;

public class ApiServiceEventManagerProxy : IApiServiceEventManager
{
	private readonly ISyncToAppCommunicator _syncToAppCommunicator;

	public ApiServiceEventManagerProxy(ISyncToAppCommunicator syncToAppCommunicator)
	{
		_syncToAppCommunicator = syncToAppCommunicator;
	}

	public void RaiseLogout(string logoutReason)
	{
		_syncToAppCommunicator.OnRaiseLogout(logoutReason);
	}

	public void RaiseSslUntrustedError()
	{
		_syncToAppCommunicator.OnRaiseSslUntrustedError();
	}
}
