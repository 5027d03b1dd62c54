/*
 * Builds the local camera upload folder path inside the current user's alias folder, and a temp
 * folder inside it.
 */
using Common.Adapter;
using Common.Services.AppService;
using Common.UserManagement;

namespace Core.CameraUpload;

public class CameraUploadFolderPathProvider : ICameraUploadFolderPathProvider
{
    private readonly IUserCache _userCache;
    private readonly IAppService _appService;
    private readonly IPath _path;

    public CameraUploadFolderPathProvider(IUserCache userCache, IAppService appService, IPath path)
    {
        _userCache = userCache;
        _appService = appService;
        _path = path;
    }

    public string GetLocalCameraUploadFolderPath()
    {
        // Uses the user cache's current user, so the path follows whichever user is active at call
        // time.
        var currentAliasFolderPath = _userCache.GetCurrentUser().CurrentAliasFolderPath;
        return _path.Combine(currentAliasFolderPath, _appService.CameraUploadFolderName);
    }

    public string GetTempFolderPath()
    {
        var cameraUploadFolderPath = GetLocalCameraUploadFolderPath();
        // The temp folder ".cache" lives inside the upload folder itself, e.g. <alias>/<upload
        // folder>/.cache.
        return _path.Combine(cameraUploadFolderPath, ".cache");
    }
}
