/*
 * Sets the display name of an encrypted container in the tree. It first downloads the container
 * key file stored inside the container's path. The name is decrypted only when both a user key and
 * that key file are present. Otherwise, or when decryption raises a crypt error, the local name
 * stays the server name. Download failures and crypt errors are only logged, so the container
 * still gets a name.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Core.Crypt;
using Core.Services;
using Crypt;
namespace App.Core.Crypt.TreeView;
public class AttachContainerMetadataStrategy : IAttachMetadataStrategy
{
    private readonly IContainerEncryptor _containerEncryptor;
    private readonly IApiService _apiService;
    private readonly IUserKeyManager _userKeyManager;
    private readonly IContainerKeyEncryptor _containerKeyEncryptor;
    private readonly ILogger _logger;
    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
    public AttachContainerMetadataStrategy(IContainerEncryptor containerEncryptor, IApiService apiService, IUserKeyManager userKeyManager, 
        IContainerKeyEncryptor containerKeyEncryptor, ILogger logger, IWebExceptionAnalyzer webExceptionAnalyzer)
    {
        _containerEncryptor = containerEncryptor;
        _apiService = apiService;
        _userKeyManager = userKeyManager;
        _containerKeyEncryptor = containerKeyEncryptor;
        _logger = logger;
        _webExceptionAnalyzer = webExceptionAnalyzer;
    }
    public async Task Attach(ApiMember apiMember, ContentKey plainParentKey)
    {
        var containerKeyName = _containerEncryptor.GetContainerKeyName();
        // The container key file sits directly inside the container's own path.
        var containerKeyApiPath = apiMember.Path + "/" + containerKeyName;
        await SafeDownloadKey(apiMember, containerKeyApiPath);

        // Only logs when no user key is loaded; the flow goes on either way.
        ValidateUserKey(apiMember);
        
        if (ShouldTryToDecryptName(apiMember))
        {
            SafeDecryptName(apiMember);
            return;
        }

        apiMember.LocalName = apiMember.Name;
    }
    private async Task SafeDownloadKey(ApiMember apiMember, string containerKeyApiPath)
    {
        try
        {
            // Failures leave KeyFile unassigned here, so name decryption is skipped if it is still
            // null.
            apiMember.KeyFile = await _apiService.ExecuteWithAccessTokenAsync(new GetFileByPath(CancellationToken.None, containerKeyApiPath, 0L, 0L));
        }
        catch (WebException ex) when (_webExceptionAnalyzer.IsNotFound404(ex))
        {
            // A missing key file is only a warning, other errors are logged as errors, and neither
            // is rethrown.
            _logger.Warn($"Failed to download container key because it could not be found at the following location: {containerKeyApiPath}");
        }
        catch (Exception ex)
        {
            _logger.Error($"Failed to download container key.", ex);
        }
    }
    private void ValidateUserKey(ApiMember apiMember)
    {
        if (!_userKeyManager.HasUserKey)
        {
            _logger.Warn($"User key is null for {apiMember.Name}.");
        }
    }
    private bool ShouldTryToDecryptName(ApiMember apiMember)
    {
        return _userKeyManager.HasUserKey && apiMember.KeyFile != null;
    }
    private void SafeDecryptName(ApiMember apiMember)
    {
        try
        {
            // Decrypts the container key with the user key and takes the name from the result.
            apiMember.LocalName = _containerKeyEncryptor.Decrypt(_userKeyManager.UserKey, apiMember.KeyFile, apiMember.Name).Name;
        }
        catch (CryptException ce)
        {
            _logger.Warn($"Failed to decrypt container name. Userkey and container key do not match. CryptError: {ce.CryptErrorCode}, Name: {apiMember.Name}");
            // Falls back to the encrypted server name; only CryptException is caught here, so
            // other exceptions reach the caller.
            apiMember.LocalName = apiMember.Name;
        }
    }
}
