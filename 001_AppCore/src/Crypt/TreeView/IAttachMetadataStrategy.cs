/*
 * Attaches metadata to an API member asynchronously, given the plain content key of its parent.
 */
using Common.DB.Models;
using Common.Infrastructure;
using System.Threading.Tasks;

namespace App.Core.Crypt.TreeView
{
    [NoIocRegistrationRequired]
    public interface IAttachMetadataStrategy
    {
        Task Attach(ApiMember apiMember, global::Crypt.ContentKey plainParentKey);
    }
}
