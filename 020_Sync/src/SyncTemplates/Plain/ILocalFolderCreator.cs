/*
 * Declares asynchronous creation of a local folder for an ApiMember under a given parent
 * LocalMember.
 */
using Common.DB.Models;
using System.Threading.Tasks;

namespace Sync.SyncTemplates.Plain
{
 public interface ILocalFolderCreator
 {
  Task CreateFolderAsync(ApiMember apiMember, LocalMember parentLocalMember);
 }
}
