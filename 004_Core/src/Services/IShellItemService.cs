/*
 * Refreshes Explorer windows, and overlay icons for a path, a directory or an ApiMember.
 */
using Common.DB.Models;

namespace Core.Services
{
    public interface IShellItemService
    {
        void RefreshExplorers();

        void RefreshOverlayIcons(string path, bool isFolder);

        void RefreshDirectoryOverlayIcons(string relativePath);

        void RefreshOverlayIconsByApiMember(ApiMember apiMember);
    }
}
