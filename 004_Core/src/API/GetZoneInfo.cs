/*
 * Requests the user-scope zone list, which is deserialized as an array of zone info records.
 */
namespace Core.API
{
    public class GetZoneInfo : BaseMethod<GetZoneInfoResponse[]>
    {
        public override string ApiUrl => $"{FenbeNixApiParams.ApiUri}/zone?scope=user";

        public override HttpMethod HttpMethod => HttpMethod.Get;
    }
}
