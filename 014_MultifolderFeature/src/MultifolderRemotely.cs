/*
 * Handles the remote side of adding a multifolder: it creates the remote root member, looks up
 * conflicts through IExistingMemberConflict, and builds a folder's remote path from the current
 * user's home.
 */
using System;
using System.Threading.Tasks;
using Common.Adapter;
using Common.DB.Models;
using Common.UserManagement;
using Core.API;
using Core.MultifolderInterfaces;
using MultifolderFeature.Remote;

namespace MultifolderFeature
{
    public class MultifolderRemotely : IMultifolderRemotely
    {
        private readonly IExistingMemberConflict _existingMemberConflict;
        private readonly IMultifolderRemoteCreator _multifolderRemoteCreator;
        private readonly IUserCache _userCache;
        private readonly IPath _path;

        public MultifolderRemotely(
            IExistingMemberConflict existingMemberConflict,
            IMultifolderRemoteCreator multifolderRemoteCreator,
            IUserCache userCache,
            IPath path)
        {
            _existingMemberConflict = existingMemberConflict;
            _multifolderRemoteCreator = multifolderRemoteCreator;
            _userCache = userCache;
            _path = path;
        }

        public async Task<(MultifolderAddResult Result, ApiMember ApiMember)> CreateApiMember(string folderPath)
        {
            // Starts as Success with no member, and the catch blocks only replace the status, so
            // ApiMember stays null on any error.
            var result = (MultifolderAddResult.Success, (ApiMember)null);

            try
            {
                var remoteMultifolderRoot = await _multifolderRemoteCreator.CreateMultifolderRemoteRoot(ToApiPath(folderPath));

                result.Item2 = remoteMultifolderRoot;
            }
            catch (InsufficientStorageException)
            {
                // This handler comes before the general one so a storage shortage gets its own
                // result, while any other exception becomes Failure.
                result.Item1 = MultifolderAddResult.InsufficientStorage;
            }
            catch (Exception)
            {
                result.Item1 = MultifolderAddResult.Failure;
            }

            return result;
        }

        public async Task<MultifolderAddConflictResult> CheckForConflictWithApiMember(string folderPath)
        {
            return await _existingMemberConflict.FindConflict(folderPath);
        }

        public string ToApiPath(string path)
        {
            // The bool result is ignored.
            _userCache.TryGetCurrentUser(out var user);

            // Joins the home path and the folder's file name with "/": for example, Home "/u" and
            // file name "Docs" give "/u/Docs".
            return user.Home + "/" + _path.GetFileName(path);
        }
    }
}
