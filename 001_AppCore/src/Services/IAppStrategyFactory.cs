/*
 * Picks an IAttachMetadataStrategy for a given ApiMember.
 */
using App.Core.Crypt.TreeView;
using Common.DB.Models;

namespace App.Core.Services
{
    public interface IAppStrategyFactory
    {
        IAttachMetadataStrategy GetAttachMetadataStrategy(ApiMember apiMember);
    }
}
