/*
 * Sets the display name of an item inside an encrypted folder and fetches the item's key file. If
 * the name needs an overflow file, that file is downloaded first. The name is then decrypted with
 * the parent's plain key. Only when both steps succeed is the key file downloaded, located by
 * encrypting the decrypted name again as a directory name. Any failure in the first two steps
 * leaves the server name as the local name.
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
public class AttachCryptFolderMetadataStrategy : IAttachMetadataStrategy
{
    private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
    private readonly IApiService _apiService;
    private readonly IContentNameEncryptor _contentNameEncryptor;
    private readonly ILogger _logger;
    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
    private readonly IOverflowFileNameProvider _overflowFileNameProvider;
    public AttachCryptFolderMetadataStrategy (ICryptMemberAnalyzer cryptMemberAnalyzer, IApiService apiService, IContentNameEncryptor contentNameEncryptor,
        ILogger logger, IWebExceptionAnalyzer webExceptionAnalyzer, IOverflowFileNameProvider overflowFileNameProvider)
    {
        _cryptMemberAnalyzer = cryptMemberAnalyzer;
        _apiService = apiService;
        _contentNameEncryptor = contentNameEncryptor;
        _logger = logger;
        _webExceptionAnalyzer = webExceptionAnalyzer;
        _overflowFileNameProvider = overflowFileNameProvider;
    }
    public async Task Attach(ApiMember apiMember, ContentKey plainParentKey)
    {
        // && short-circuits: a failed overflow download skips decryption, and the key file is
        // fetched only once the name is known, since its path is built from that name.
        if (await AttachOverflow(apiMember) && DecryptName(apiMember, plainParentKey))
        {
            await AttachKey(apiMember, plainParentKey);
        }
        else
        {
            apiMember.LocalName = apiMember.Name;
        }
    }

    private async Task<bool> AttachOverflow(ApiMember apiMember)
    {
        if (_cryptMemberAnalyzer.RequiresOverflow(apiMember))
        {
            var overflowFileApiPath = GetOverflowFilePath(apiMember);
            return await SafeDownloadOverflow(apiMember, overflowFileApiPath);
        }

        // When no overflow is needed, this counts as success, so decryption goes ahead.
        return true;
    }

    private string GetOverflowFilePath(ApiMember apiMember)
    {
        // The overflow file lives inside the member's own path, under a name the provider gives
        // for that member.
        return apiMember.Path + "/" + _overflowFileNameProvider.GetOverflowFileName(apiMember);
    }

    private async Task<bool> SafeDownloadOverflow(ApiMember apiMember, string overflowFileApiPath)
    {
        try
        {
            apiMember.OverflowFile = await _apiService.ExecuteWithAccessTokenAsync(new GetFileByPath(CancellationToken.None, overflowFileApiPath, 0L, 0L));
            return true;
        }
        catch (WebException ex) when (_webExceptionAnalyzer.IsNotFound404(ex))
        {
            _logger.Warn($"Overflow file could not be found at {overflowFileApiPath}.");
        }
        catch (Exception ex)
        {
            _logger.Error($"Downloading the overflow file for the following path failed: {overflowFileApiPath}", ex);
        }
        return false;
    }

    private bool DecryptName(ApiMember apiMember, ContentKey plainParentKey)
    {
        try
        {
            // When no overflow was needed, OverflowFile is passed as it came in and is not set by
            // this class.
            apiMember.LocalName = _contentNameEncryptor.DecryptFileOrDirName(apiMember.Name, apiMember.OverflowFile, plainParentKey);
            return true;
        }
        catch (Exception ex)
        {
            _logger.Warn($"Failed to decrypt name for {apiMember.Name}", ex);
            return false;
        }
    }

    private async Task AttachKey(ApiMember apiMember, ContentKey plainParentKey)
    {
        // Encrypting the decrypted name again with the same parent key yields the key file name;
        // only that name is used.
        var keyFileName = _contentNameEncryptor.EncryptDirName(apiMember.LocalName, plainParentKey).KeyFileName;
        var keyFileApiPath = apiMember.Path + "/" + keyFileName;
        await SafeDownloadKey(apiMember, keyFileApiPath);
    }

    private async Task SafeDownloadKey(ApiMember apiMember, string keyFileApiPath)
    {
        try
        {
            // Key file download failures are logged and swallowed, and the LocalName already set
            // stays in place.
            apiMember.KeyFile = await _apiService.ExecuteWithAccessTokenAsync(new GetFileByPath(CancellationToken.None, keyFileApiPath, 0L, 0L));
        }
        catch (WebException ex) when (_webExceptionAnalyzer.IsNotFound404(ex))
        {
            _logger.Warn($"Key file could not be found at {keyFileApiPath}.");
        }
        catch (Exception ex)
        {
            _logger.Error($"Downloading the key file for the following path failed: {keyFileApiPath}", ex);
        }
    }
}
