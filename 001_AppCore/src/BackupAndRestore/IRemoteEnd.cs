/*
 * A single asynchronous preparation step for the remote end.
 */
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRemoteEnd
    {
        Task Prepare();
    }
}
