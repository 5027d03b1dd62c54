/*
 * Used for unencrypted members: the local name is the server name, and the task completes at once.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Crypt;
namespace App.Core.Crypt.TreeView;
public class AttachNoCryptMetadataStrategy : IAttachMetadataStrategy
{
    public Task Attach(ApiMember apiMember, ContentKey plainParentKey)
    {
        apiMember.LocalName = apiMember.Name;
        return Task.FromResult(0);
    }
}
