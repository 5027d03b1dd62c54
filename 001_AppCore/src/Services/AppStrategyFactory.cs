/*
 * Chooses how metadata is attached to an API member. Containers and crypt folders get strategies
 * resolved from the IoC container, and every other member gets a new no-crypt strategy.
 */
using App.Core.Crypt.TreeView;
using Common.DB.Models;
using Common.IoC;
using Core.Extensions;
using Core.Utils;

namespace App.Core.Services;

public class AppStrategyFactory : IAppStrategyFactory
{
    public IAttachMetadataStrategy GetAttachMetadataStrategy(ApiMember apiMember)
    {
        // The container check comes first, so a member that passes both checks gets the container
        // strategy.
        if (apiMember.IsContainer())
        {
            return IoCContainer.Resolve<AttachContainerMetadataStrategy>();
        }

        if (apiMember.IsCryptFolder())
        {
            return IoCContainer.Resolve<AttachCryptFolderMetadataStrategy>();
        }
        else
        {
            return new AttachNoCryptMetadataStrategy();
        }
    }
}
