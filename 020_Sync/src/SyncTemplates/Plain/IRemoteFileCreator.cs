/*
 * Declares creating a remote file under a parent pid from its name, mtime and first chunk.
 */
using Common;
using Common.DB.Models;
using System.Threading.Tasks;

namespace Sync.SyncTemplates.Plain
{
 public interface IRemoteFileCreator
 {
  Task<ApiMember> CreateFile(string parentPid, string name, long mtime,
   byte[] firstChunk);
 }
}
