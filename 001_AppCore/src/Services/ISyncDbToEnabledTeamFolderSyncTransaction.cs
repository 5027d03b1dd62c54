/*
 * Runs the enabled team-folder sync transaction asynchronously; a separate synchronous call
 * updates a new member.
 */
using System.Threading.Tasks;
using App.Core.Services;
using Common.DB;
using Common.DB.Models;
using Crypt;

namespace App.Core.Services;

public interface ISyncDbToEnabledTeamFolderSyncTransaction
{
    Task Execute();
    void UpdateNewMember();
}
