/*
 * Checks that the proposed container folder does not already exist on the server. It maps the
 * local path to the API path of the current user's sync root and asks for that directory's info.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Common.UserManagement;
using Core.API;
using Core.Services;

namespace App.Core.Crypt
{
    public class ElementExistsRemotelyValidationRule : IContainerNameValidationRule
    {
        private readonly string _folderPath;
        private readonly ISyncDirInfoProvider _dirInfoProvider;
        private readonly IUserCache _userCache;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

        public ElementExistsRemotelyValidationRule(string parentPath,
            string folderName,
            ISyncDirInfoProvider dirInfoProvider,
            IUserCache userCache,
            IWebExceptionAnalyzer webExceptionAnalyzer)
        {
            _folderPath = Path.Combine(parentPath, folderName);
            _userCache = userCache;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _dirInfoProvider = dirInfoProvider;
        }
        /// <summary>
        /// A successful lookup means the folder exists, so the rule fails. Only a WebException that
        /// the analyzer classes as 404 makes the rule pass. Any other exception, such as a network
        /// failure, propagates out of IsValid.
        /// </summary>
        public async Task<bool> IsValid()
        {
            var user = _userCache.GetCurrentUser();
            var apiPath = MapApiPath(user);
            try
            {
                await _dirInfoProvider.GetDirInfoByPath(apiPath, false);
                return false; // path does exist
            }
            catch(WebException e) when (_webExceptionAnalyzer.IsNotFound404(e))
            {
                return true; // path does not exist
            }
        }

        private string MapApiPath(InMemoryUser user)
        {
            // Example: with sync folder C:\Sync, API root /root/ and folder C:\Sync\New, the first
            // replace gives /root/\New. Swapping backslashes gives /root//New. The last replace
            // collapses the doubled slash to /root/New.
            return _folderPath.Replace(user.SyncFolderPath, user.CurrentApiSyncRootPath).Replace(@"\","/").Replace("//","/");
        }

        public string GetErrorType()
        {
            return ContainerNameValidationError.FolderAlreadyExistsRemotely;
        }
    }
}
