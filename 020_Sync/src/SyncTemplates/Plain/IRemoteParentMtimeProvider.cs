/*
 * Declares lookups of previous parent mtimes; the destination lookup needs the source mtime, so
 * the source lookup comes first.
 */
using Common.DB.Models;
using System.Threading.Tasks;

namespace Sync.SyncTemplates.Plain
{
 public interface IRemoteParentMtimeProvider
 {
  Task<long> GetPrevousSrcParentMtime(ApiMember apiMember);
  Task<long> GetPreviousRemoteDstParentMtime(ApiMember apiMember, LocalMember newLocalMemberParent,
   long previousRemoteSrcParentMtime);
 }
}
