/*
 * Supplies the LocalMember that serves as the main root.
 */
using Common.DB.Models;

namespace Core.DB
{
    public interface IAliasRoot
    {
        LocalMember GetMainRoot();
    }
}
