/*
 * Answers the precondition questions asked before an import: whether a user is logged in, whether
 * "/autoplay" appears among the launch arguments, and whether the local camera upload folder is
 * present. In one case it also creates that folder, when there is a main root and the sync side
 * reports the folder as not synced for the current user's home.
 */
using Common.Adapter;
using Common.Services.AppService;
using Common.UserManagement;
using Core.CameraUpload;
using Core.DB;
using System.Linq;
using App.Core.IPC;

namespace App.Core.CameraUpload
{
    public class CameraUploadPreflightChecker : ICameraUploadPreflightChecker
    {
        private readonly ICameraUploadFolderPathProvider _cameraUploadFolderProvider;
        private readonly IDirectory _directory;
        private readonly IUserCache _userCache;
        private readonly IAppService _appService;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly IAliasRoot _aliasRoot;

        public CameraUploadPreflightChecker(
            ICameraUploadFolderPathProvider cameraUploadFolderProvider,
            IDirectory directory,
            IUserCache userCache, 
            IAppService appService,
            IAppToSyncCommunicator appToSyncCommunicator,
            IAliasRoot aliasRoot)
        {
            _cameraUploadFolderProvider = cameraUploadFolderProvider;
            _directory = directory;
            _userCache = userCache;
            _appService = appService;
            _appToSyncCommunicator = appToSyncCommunicator;
            _aliasRoot = aliasRoot;
        }

        public bool UserIsLoggedIn()
        {
            return _userCache.GetCurrentUser() != null;
        }

        public bool IsAutoplayRequested(string[] applicationArgs)
        {
            if(applicationArgs != null)
            {
                // An argument counts only if it equals "/autoplay" exactly, including case. A null
                // array yields false.
                if (applicationArgs.Any(x => x ==  "/autoplay"))
                {
                    return true;
                }
            }

            return  false;
        }

        /// <summary>
        /// The folder is only created when the sync check below allows it. If there is no main
        /// root, or the folder is reported as synced, the method returns false and leaves the disk
        /// untouched.
        /// </summary>
        public bool CameraUploadFolderExistsLocally()
        {
            var simpleImportFolderRootPath = _cameraUploadFolderProvider.GetLocalCameraUploadFolderPath();
            if (_directory.Exists(simpleImportFolderRootPath))
            {
                return true;
            }
            if (RootIsSyncedAndCameraUploadFolderDoesNotExist())
            {
                _directory.CreateDirectory(simpleImportFolderRootPath);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false when there is no main root. Otherwise it returns true when the sync
        /// communicator reports that the camera upload folder, looked up by the current user's home
        /// id and the app's folder name, is not synced.
        /// </summary>
        private bool RootIsSyncedAndCameraUploadFolderDoesNotExist()
        {
            if (_aliasRoot.GetMainRoot() is null)
            {
                return false;
            }
            return !_appToSyncCommunicator.IsCameraUploadFolderSynched(_userCache.GetCurrentUser().HomeId,_appService.CameraUploadFolderName);
        }
    }
}
