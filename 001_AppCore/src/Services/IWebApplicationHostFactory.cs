/*
 * Creates ASP.NET Core WebApplication hosts: one for shell extensions and one for cross-app
 * communication, each at a base address, plus a sync-to-app host on a port. The cross-app host
 * also receives the ICrossAppHost instance.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using CoreWCF;
using CoreWCF.Configuration;
using App.Core.CrossAppIPC;

namespace App.Core.Services;

public interface IWebApplicationHostFactory
{
    WebApplication CreateShellExtensionHost(string baseAddress);
    WebApplication CreateCrossAppCommunicationHost(string baseAddress, ICrossAppHost crossAppHostInstance);
    WebApplication CreateSyncToAppHost(int port);
}
