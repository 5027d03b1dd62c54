/*
 * Fetches one share by pid through a GET to /share using the inherited ExecuteAsync. The pid is
 * checked with Guard.ArgumentNull at construction time.
 */
namespace Core.API
{
    public class GetShare : BaseMethod<GetShareResponse>
    {
        public string PId { get; }

        public GetShare(string pId)
        {
            PId = pId;
            Guard.ArgumentNull(PId, "pId");
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + $"/share?pid={PId}&fields=id,pid,path,file_type,has_password,password,status,ttl,uri,valid_until,created,writable,name,last_modified,size";

        public override HttpMethod HttpMethod => HttpMethod.Get;
    }
}
