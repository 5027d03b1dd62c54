/*
 * Decides whether a path allows creating a share, editing a share, or showing the copy menu.
 */
using Common.Infrastructure;
using Common.WebDav;

namespace App.Core.Services;

public interface IShellExtensionsService
{
    bool CanCreateShare(string fullPath);

    bool CanEditShare(string fullPath);

    bool CanShowCopyMenu(string path);
}
