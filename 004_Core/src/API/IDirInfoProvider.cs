/*
 * Loads directory listings by pid or by path; foldersOnly is false when the caller omits it.
 */
using System.Threading.Tasks;

namespace Core.API
{
    public interface IDirInfoProvider
    {
        Task<GetDirInfoResponse> GetDirInfoByPid(string pid, bool foldersOnly = false);
        Task<GetDirInfoResponse> GetDirInfoByPath(string path, bool foldersOnly = false);
    }
}
