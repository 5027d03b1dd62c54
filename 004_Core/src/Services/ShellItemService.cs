using Common.DB.Models;
using Common.Logging;
using Common.Services.NativeMethodsService;
using Common.UserManagement;

namespace Core.Services;

/// <summary>
/// Asks the desktop shell to redraw items so their overlay icons show the current sync state.
/// A redraw is a courtesy: where no shell answers, it is logged and skipped.
/// </summary>
public class ShellItemService : IShellItemService
{
    private readonly INativeMethodsService _nativeMethodsService;
    private readonly IUserCache _userCache;
    private readonly ILogger _logger;

    public ShellItemService(INativeMethodsService nativeMethodsService, IUserCache userCache, ILogger logger)
    {
        _nativeMethodsService = nativeMethodsService;
        _userCache = userCache;
        _logger = logger;
    }

    public void RefreshExplorers()
    {
        if (_userCache.TryGetCurrentUser(out var user) && !string.IsNullOrEmpty(user.SyncFolderPath))
        {
            RefreshOverlayIcons(user.SyncFolderPath, true);
        }
    }

    public void RefreshOverlayIcons(string path, bool isFolder)
    {
        try
        {
            _nativeMethodsService.RefreshOverlayIcon(path, isFolder);
        }
        catch (Exception e)
        {
            _logger.Debug($"Overlay refresh of {path} skipped", e);
        }
    }

    /// <summary>
    /// The path is relative to the current user's sync folder.
    /// </summary>
    public void RefreshDirectoryOverlayIcons(string relativePath)
    {
        if (_userCache.TryGetCurrentUser(out var user))
        {
            RefreshOverlayIcons(Path.Combine(user.SyncFolderPath, relativePath.TrimStart('/', '\\')), true);
        }
    }

    public void RefreshOverlayIconsByApiMember(ApiMember apiMember)
    {
        if (!string.IsNullOrEmpty(apiMember.LocalPath))
        {
            RefreshOverlayIcons(apiMember.LocalPath, apiMember.IsFolder);
        }
    }
}
