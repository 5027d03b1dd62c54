/*
 * Runs a sync-database transaction given the alias folder's metadata response.
 */
using Common;
using Common.DB;
using Common.DB.Models;
using Core.API;
using Crypt;

namespace App.Core.Services;

public interface ISyncDbToDisabledTeamFolderSyncTransaction
{
    void Execute(GetMetadataResponse aliasFolder);
}
