/*
 * Renames an item by pid through a POST to /file/rename and returns the FileResponse from
 * HandleAsyncResponse. The on_exist value defaults to "autoname" and is sent as given.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Core.API
{
    public class RenameFile : BaseMethod<FileResponse>
    {
        private readonly string _pid;
        private readonly string _name;
        private readonly string _onExist;

        public RenameFile(string pid, string name, string onExist = "autoname")
        {
            _pid = pid;
            _name = name;
            _onExist = onExist;
        }

        public override async Task<FileResponse> ExecuteAsync()
        {
            Guard.ArgumentNull(_pid, "pid");
            Guard.ArgumentNull(_onExist, "on_exist");

            // The three fields are sent as form data in this order: pid, the new name and
            // on_exist.
            IEnumerable<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("pid", _pid),
                new KeyValuePair<string, string>("name", _name),
                new KeyValuePair<string, string>("on_exist", _onExist),
            };

            HttpWebRequest request = CreateRequest();
            AddParametersAsPostDataToRequest(parameters, request);

            return await HandleAsyncResponse(request);
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/file/rename";

        public override HttpMethod HttpMethod => HttpMethod.Post;
    }
}
