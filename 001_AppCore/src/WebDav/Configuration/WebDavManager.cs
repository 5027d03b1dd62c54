/*
 * Keeps the current user's WebDav configuration and saved password in step with the mapped network
 * drive. Config rows are keyed by account and credentials by alias, and GetWebDavConfigs reads the
 * two together. Remapping runs through ReMapDrive: it deletes the old drive, moves the credential
 * if the alias changed, and recreates the drive as an automatic startup so the retrying strategy
 * can apply. Failures are wrapped in WebDav-specific exceptions; remap failures become UI
 * notifications instead.
 */
using Autofac;
using Common.Adapter;
using Common.DB.Models;
using Common.Extensions;
using Common.Logging;
using Common.PasswordManagement;
using Common.UserManagement;
using Common.WebDav;
using System;
using System.Security;
using App.Core.WebDav.Configuration.WebDavConnectionStrategy;
using Core.Services;
using Core.DB;
using App.Core.Notifications;

namespace App.Core.WebDav.Configuration
{
  public class WebDavManager : IWebDavManager
  {
    private readonly IWNetWrapper _wNetWrapper;
    private readonly IUserCache _userCache;
    private readonly IPasswordRepository _passwordRepository;
    private readonly IUiNotificationService _uiNotificationService;
    private readonly ILogger _logger;
    private readonly IWebDavRepository _webDavRepository;
    private readonly IWebDavConnectionStrategyProvider _webDavConnectionStrategyProvider;
    private readonly ITask _task;

    public WebDavManager(
       IWNetWrapper wNetWrapper,
      IUserCache userCache,
      IPasswordRepository passwordRepository,
      IUiNotificationService uiNotificationService,
      ILogger logger,
      IWebDavRepository webDavRepository,
      IWebDavConnectionStrategyProvider webDavConnectionStrategyProvider,
      ITask task)
    {
      _wNetWrapper = wNetWrapper;
      _userCache = userCache;
      _passwordRepository = passwordRepository;
      _uiNotificationService = uiNotificationService;
      _logger = logger;
      _webDavRepository = webDavRepository;
      _webDavConnectionStrategyProvider = webDavConnectionStrategyProvider;
      _task = task;
    }

    /// <summary>
    /// Only the config row is checked; a configuration without a saved password still counts.
    /// </summary>
    public bool IsWebDavConfiguredForCurrentUser()
    {
      InMemoryUser currentInMemoryUser = _userCache.GetCurrentUser();

      var config = _webDavRepository.GetConfigByAccount(currentInMemoryUser.Account);

      return config != null;
    }

    /// <summary>
    /// The credential is written or removed before the config row is upserted, so a failed upsert
    /// leaves the credential change in place; either failure is wrapped in
    /// WebDavConfigurationFailedException.
    /// </summary>
    public void SaveWebDavConfiguration(string driveLetter, SecureString password, bool savePassword)
    {
      InMemoryUser currentInMemoryUser = _userCache.GetCurrentUser();
      try
      {
        if (savePassword)
        {
          _passwordRepository.StoreWebDavCredential(
            new Credential(currentInMemoryUser.Alias, password));
        }
        else
        {
          // Not saving the password also removes any credential stored earlier for this alias.
          _passwordRepository.DeleteWebDavCredential(currentInMemoryUser.Alias);
        }

        var updatedWebDavConfig = new WebDavConfig()
        {
          Account = currentInMemoryUser.Account,
          Alias = currentInMemoryUser.Alias,
          DriveLetter = driveLetter,
          SavePassword = savePassword
        };
        _webDavRepository.InsertOrUpdateByAccount(updatedWebDavConfig);
      }
      catch (Exception e)
      {
        throw new WebDavConfigurationFailedException(
          "Saving configuration failed.", e, Convert.ToChar(driveLetter), savePassword);
      }
    }

    public void DeleteWebDavConfigurationForCurrentUser()
    {
      InMemoryUser currentInMemoryUser = _userCache.GetCurrentUser();
      DeleteWebDavConfiguration(currentInMemoryUser);
    }

    public (WebDavConfig, WebDavPwConfig) GetWebDavConfigurationForCurrentUser()
    {
      InMemoryUser currentInMemoryUser = _userCache.GetCurrentUser();
      return GetWebDavConfigs(currentInMemoryUser.Account);
    }

    /// <summary>
    /// Returns once the work is handed to _task.Run; the outcome is reported only through
    /// notifications in ReMapDriveAction.
    /// </summary>
    public void ReMapDrive()
    {
      _task.Run(ReMapDriveAction);
    }

    public void ReMapDriveAction()
    {
      try
      {
        InMemoryUser currentInMemoryUser = _userCache.GetCurrentUser();
        (WebDavConfig webDavConfig, WebDavPwConfig webDavPwConfig)
      = GetWebDavConfigs(currentInMemoryUser.Account);

        // Only configs with a saved password are remapped, because recreation uses the stored
        // password; otherwise nothing happens.
        if (webDavConfig != null && webDavConfig.SavePassword)
        {
          // The drive is removed under the alias stored in the config, before that alias may be
          // replaced by the current one.
          DeleteWebDavDrive(webDavConfig.Alias);
          UpdateConfigsIfAliasChanged(webDavConfig, webDavPwConfig, currentInMemoryUser.Alias);
          // isAutoStartup true lets the provider choose retries during early uptime; a
          // NotAuthenticated failure arrives here as InvalidPasswordException.
          CreateWebDavDrive(webDavConfig.DriveLetter, webDavPwConfig.Password, webDavConfig.SavePassword, true);
        }
      }
      catch (InvalidPasswordException ex)
      {
        _logger.Warn("Remapping of a WebDav configuration failed due to an invalid password.", ex);
        _uiNotificationService.ShowRemapInvalidPassword();
      }
      catch (Exception ex)
      {
        // Any other failure, including a failed delete of the old drive, gets the general remap
        // notification.
        _logger.Warn("Remapping of a WebDav configuration failed.", ex);
        _uiNotificationService.ShowReMapNetworkDrivesFailed();
      }
    }

    /// <summary>
    /// The new credential is stored before the config points to it, and the old one is deleted
    /// last, so a failure at any step leaves the config naming an alias that still has a
    /// credential.
    /// </summary>
    private void UpdateConfigsIfAliasChanged(WebDavConfig webDavConfig, WebDavPwConfig webDavPwConfig, string currentAlias)
    {
      if (webDavConfig.Alias != currentAlias)
      {
        var oldAlias = webDavConfig.Alias;

        _passwordRepository.StoreWebDavCredential(
          new Credential(currentAlias, webDavPwConfig.Password));

        webDavConfig.Alias = currentAlias;
        _webDavRepository.UpdateWebDavConfig(webDavConfig);

        _passwordRepository.DeleteWebDavCredential(oldAlias);
      }
    }

    /// <summary>
    /// driveLetter must convert to exactly one char. WNetException is sorted by error:
    /// NotAuthenticated becomes InvalidPasswordException and BadNetName becomes
    /// BadNetNameException. Other WNet errors, and all other exceptions, become
    /// WebDavConfigurationFailedException.
    /// </summary>
    public void CreateWebDavDrive(string driveLetter, SecureString password, bool savePassword, bool isAutoStartup = false)
    {
      InMemoryUser currentInMemoryUser = _userCache.GetCurrentUser();
      try
      {
        IWebDavConnectionStrategy webDavConnectionStrategy = _webDavConnectionStrategyProvider.GetWebDavConnectionStrategy(isAutoStartup);

        // The returned WNetError is not read, so a retry strategy that gives up returns here
        // normally after showing its own notification.
        webDavConnectionStrategy.CreateWebDavConnection(Convert.ToChar(driveLetter), currentInMemoryUser.Alias, password);
      }
      catch (WNetException e) when (e.Error == WNetError.NotAuthenticated)
      {
        throw new InvalidPasswordException("Invalid password", e, currentInMemoryUser.Alias);
      }
      catch (WNetException e) when (e.Error == WNetError.BadNetName)
      {
        throw new BadNetNameException("Bad net name", e, currentInMemoryUser.Alias);
      }
      catch (WNetException e)
      {
        throw new WebDavConfigurationFailedException(
          "Creating net drive failed. See inner exception.", e, Convert.ToChar(driveLetter), savePassword);
      }
      catch (Exception e)
      {
        throw new WebDavConfigurationFailedException(
          "Creating net drive failed for unknown reason.", e, Convert.ToChar(driveLetter), savePassword);
      }
    }

    public void DeleteWebDavDriveForCurrentUser()
    {
      string currentUserName = _userCache.GetCurrentUser().Alias;
      DeleteWebDavDrive(currentUserName);
    }

    /// <summary>
    /// The credential is removed before the config row, so a failed row delete leaves the
    /// credential already gone; either failure becomes WebDavDeletionFailedException.
    /// </summary>
    private void DeleteWebDavConfiguration(InMemoryUser currentInMemoryUser)
    {
      try
      {
        _passwordRepository.DeleteWebDavCredential(currentInMemoryUser.Alias);
        _webDavRepository.DeleteConfigByAccount(currentInMemoryUser.Account);
      }
      catch (Exception e)
      {
        throw new WebDavDeletionFailedException(
          "Deleting WebDav configuration failed.", e, currentInMemoryUser.Alias);
      }
    }

    /// <summary>
    /// The drive is addressed by user name, which the callers pass as an alias.
    /// </summary>
    private void DeleteWebDavDrive(string userName)
    {
      try
      {
        _wNetWrapper.DeleteNetDrive(userName);
      }
      catch (Exception e)
      {
        throw new WebDavDeletionFailedException("Deleting net drive failed.", e, userName);
      }
    }

    /// <summary>
    /// Example: a config with no stored credential returns that config with an empty SecureString
    /// password, not null; no config returns (null, null).
    /// </summary>
    private (WebDavConfig, WebDavPwConfig) GetWebDavConfigs(string account)
    {
      var webDavConfig = _webDavRepository.GetConfigByAccount(account);

      if (webDavConfig == null)
      {
        return (null, null);
      }

      SecureString pw = _passwordRepository.GetWebDavCredential(webDavConfig.Alias)?.Password;

      var webDavPwConfig = new WebDavPwConfig
      {
        Password = pw ?? string.Empty.ToSecureString()
      };
      return (webDavConfig, webDavPwConfig);
    }
  }
}
