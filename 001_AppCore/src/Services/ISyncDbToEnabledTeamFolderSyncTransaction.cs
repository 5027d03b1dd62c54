using System.Threading.Tasks;
using App.Core.Services;
using Common.API;
using Common.DB;
using Common.DB.Models;
using Common.Transfer;
using Common.Types;
using Crypt;

namespace App.Core.Services;

public interface ISyncDbToEnabledTeamFolderSyncTransaction
{
    Task Execute();
    void UpdateNewMember();
}
