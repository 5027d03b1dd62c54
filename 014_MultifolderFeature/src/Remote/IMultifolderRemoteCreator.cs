/*
 * Contract that creates the remote root of a multifolder at a path and returns its API member.
 */
using Common.DB.Models;

namespace MultifolderFeature.Remote;

public interface IMultifolderRemoteCreator
{
    Task<ApiMember> CreateMultifolderRemoteRoot(string path);
}
