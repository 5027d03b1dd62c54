/*
 * Loads API members for a tree view: first the root, then the folders under a parent pid, using
 * that parent's plain content key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DB.Models;
using Crypt;

namespace App.Core.Services;

public interface ITreeViewHelperService
{
    Task<ApiMember> GetRootApiMember();

    Task<IEnumerable<ApiMember>> GetFolderApiMembersByParentPid(string pid, ContentKey plainParentKey);
}
