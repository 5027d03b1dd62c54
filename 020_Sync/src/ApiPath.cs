/*
 * Converts a local path into the server API path. For crypt members, MemberWalker walks up from
 * LocalMember and reports to ApiPathBuilder, whose ApiPath is returned, so localPath is not used
 * there. Other members get a text swap of the root prefix. Any failure is rethrown as a
 * local-to-remote PathMappingException.
 */
using Common.DB.Models;
using Sync.Crypt;
using Sync.MemberTraversal;
using Sync.Synchronization;
using Sync.SyncEngine;

namespace Sync;

public abstract class ApiPath : IApiPath
{
    public abstract string RootFolderPath { get; set; }

    public IMemberWalker<LocalMember> MemberWalker { get; init; }
    public IApiPathBuilder ApiPathBuilder { get; init; }
    public LocalMember LocalMember { get; init; }
    public string ApiRootPath { get; init; }

    public string ToPath(string localPath) => TryBuildApiPath(localPath);

    private string TryBuildApiPath(string localPath)
    {
        try
        {
            if (LocalMember.IsCrypt)
            {
                // The cast means ApiPathBuilder must also be a walker listener, or this throws.
                MemberWalker
                    .WalkUp(LocalMember, CancellationToken.None, (IWalkerListener<LocalMember>)ApiPathBuilder);
                return ApiPathBuilder.ApiPath;
            }

            return ToServerPath(localPath);
        }
        catch (Exception ex)
        {
            throw new PathMappingException(string.Empty,
                localPath, PathMappingException.MappingDirection.L2R, ex);
        }
    }

    private string ToServerPath(string path)
    {
        if (string.IsNullOrEmpty(ApiRootPath))
        {
            throw new InvalidOperationException("ApiRootPath is null or empty");
        }

        // Example: with RootFolderPath C:\Sync, ApiRootPath /api and path C:\Sync\a\b.txt, the
        // result is /api\a\b.txt and then /api/a/b.txt.
        return path.Replace(RootFolderPath, ApiRootPath)
            .Replace('\\', '/')
            .Replace("//", "/");
    }
}
