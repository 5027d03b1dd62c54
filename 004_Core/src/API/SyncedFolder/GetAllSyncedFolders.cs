/*
 * Reads the synced folders from the syncedfolder endpoint with a GET, as a list of strings.
 */
using System.Collections.Generic;

namespace Core.API.SyncedFolder
{
    public class GetAllSyncedFolders : BaseMethod<List<string>>
    {
        public override string ApiUrl => $"{FenbeNixApiParams.ApiUri}/syncedfolder";
        public override HttpMethod HttpMethod => HttpMethod.Get;
    }
}
