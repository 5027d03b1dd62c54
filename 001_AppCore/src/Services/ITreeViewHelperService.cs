using System.Collections.Generic;
using System.Threading.Tasks;
using Common.API;
using Common.DB.Models;
using Common.Types;
using Crypt;

namespace App.Core.Services;

public interface ITreeViewHelperService
{
    Task<ApiMember> GetRootApiMember();

    Task<IEnumerable<ApiMember>> GetFolderApiMembersByParentPid(string pid, ContentKey plainParentKey);
}
