/*
 * Starts and stops one host, created by the shell extension host with the app's shell extension
 * pipe name. The host is kept in a static field, so every instance of this class sees the same
 * host. The null check and the assignment of that field both happen under a lock, so a repeated
 * start or stop does nothing. After a start or stop the shell item service refreshes explorers,
 * and any exception is logged instead of thrown.
 */
using System;
using System.Security.AccessControl;
using Autofac;

using App;
using Common.Logging;
using Common.Services.AppService;
using Core.Services;
using App.Core.Models;
using Microsoft.AspNetCore.Builder;

namespace App.Core.Services;

class ShellExtWcfHostManager : IShellExtWcfHostManager
{
    private readonly IShellExtHost _shellExtHost;
    private readonly IAppService _appService;
    private readonly IShellItemService _shellItemService;
    private readonly ILogger _logger;
    private readonly object _serviceHostLock = new object();
    private static WebApplication _wcfServerHost;

    public ShellExtWcfHostManager(IShellItemService shellItemService, IAppService appService, IShellExtHost shellExtHost,
        ILogger logger)
    {
        _shellItemService = shellItemService;
        _appService = appService;
        _shellExtHost = shellExtHost;
        _logger = logger;
    }

    public void StartWcfServerHost()
    {
        try
        {
            lock (_serviceHostLock)
            {
                if (_wcfServerHost != null)
                {
                    return;
                }

                _logger.Info("Start wcf server host");
                _wcfServerHost = _shellExtHost.CreateNew(_appService.ShellExtensionsPipeName);
                // The run task is discarded, so the host runs in the background and this call
                // returns while it may still be starting.
                _ = _wcfServerHost.RunAsync();
                _shellItemService.RefreshExplorers();
            }
        }
        catch (Exception e)
        {
            _logger.Error("Failed to start WCF server", e);
        }
    }

    public void StopWcfServerHost()
    {
        try
        {
            lock (_serviceHostLock)
            {
                if (_wcfServerHost == null)
                {
                    return;
                }

                _logger.Info("Stop wcf server host");
                _wcfServerHost.StopAsync();
                // Clearing the field right after the stop request lets a later start build a fresh
                // host.
                _wcfServerHost = null;
            }

            _shellItemService.RefreshExplorers();
        }
        catch (Exception e)
        {
            _logger.Warn("Failed to to stop wcf server", e);
        }
    }
}
