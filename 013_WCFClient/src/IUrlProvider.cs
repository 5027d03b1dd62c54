/*
 * Supplies base URIs and per-application endpoint URIs for two service channels.
 */
using System;

namespace WCFClient
{
	public interface IUrlProvider
	{
		string ShellExtBaseUri();
		Uri ShellExtEndpointUri(string appName);
		string CrossAppBaseUri();
		Uri CrossAppEndpointUri(string appName);
	}
}
