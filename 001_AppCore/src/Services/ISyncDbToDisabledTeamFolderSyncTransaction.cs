using Common;
using Common.API;
using Common.DB;
using Common.DB.Models;
using Common.Transfer;
using Common.TreeBuilding;
using Common.Types;
using Core.API;
using Crypt;

namespace App.Core.Services;

public interface ISyncDbToDisabledTeamFolderSyncTransaction
{
    void Execute(GetMetadataResponse aliasFolder);
}
