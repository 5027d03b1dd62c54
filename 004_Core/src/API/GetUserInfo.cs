/*
 * Fetches the current user's profile from user/me, requesting exactly the fields UserInfo maps.
 */
namespace Core.API
{
    public class GetUserInfo : BaseMethod<UserInfo>
    {
        public override string ApiUrl => $"{FenbeNixApiParams.ApiUri}/user/me?fields=alias,descr,account,home,home_id,email,encrypted,is_admin,is_owner,protocols";
        public override HttpMethod HttpMethod => HttpMethod.Get;
    }
}
