/*
 * Handles a UI request to create an encrypted container folder and always answers with a
 * CreateContainerResponse whose Errors list holds error names. Execute first checks the sync
 * connection. CreateContainer then picks the parent folder, runs the name validator, and asks the
 * sync side to create the directory. The first failure found is turned into a response by one of
 * the three static builders. Any exception becomes the Unknown error.
 */
using System.Threading.Tasks;
using App.Core.Crypt;
using App.Core.IPC;
using Common.Enumerations;
using Common.Extensions;
using Common.Logging;
using Common.UserManagement;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.Crypt;

public class CreateContainerAction : IHubAction
{
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly IUserCache _userCache;
    private readonly IContainerNameValidator _containerNameValidator;
    private readonly ILogger _logger;

    public CreateContainerAction(IAppToSyncCommunicator appToSyncCommunicator, IUserCache userCache, IContainerNameValidator containerNameValidator, ILogger logger)
    {
        _appToSyncCommunicator = appToSyncCommunicator;
        _userCache = userCache;
        _containerNameValidator = containerNameValidator;
        _logger = logger;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var data = channel.GetMessageData<CreateContainerRequest>();
        if (_appToSyncCommunicator.IsConnectionEstablished == false)
        {
            _logger.Warn("Action CreateContainerAction called with Closed A2SCommunicator. This should not happen.");
            // The answer carries an empty error list here, so the UI gets no error even though
            // nothing was created.
            await channel.Send(App2Ui.CreateContainerResponse, ResponseWithoutError());
            return;
        }

        var response = await CreateContainer(data);
        await channel.Send(App2Ui.CreateContainerResponse, response);
    }

    private async Task<CreateContainerResponse> CreateContainer(CreateContainerRequest data)
    {
        try
        {
            var user = _userCache.GetCurrentUser();

            // A missing user or a blank name also ends with no errors and no folder created.
            if (user == null || string.IsNullOrWhiteSpace(data.Name))
            {
                return ResponseWithoutError();
            }

            string parentPath;
            // Whitespace-only counts as blank. For example, Folder "  " falls back to the user's
            // CurrentAliasFolderPath, while Folder "D:\x" is used as given.
            if (string.IsNullOrWhiteSpace(data.Folder))
            {
                parentPath = user.CurrentAliasFolderPath;
            }
            else
            {
                parentPath = data.Folder;
            }

            var errors = await _containerNameValidator.ValidateFolderName(parentPath, data.Name);

            if (!errors.IsNullOrEmpty())
            {
                return ResponseFailed(errors);
            }

            // A false return from CreateCryptDirectory is reported as PathTooLong and not as any
            // other failure. OpenExplorer is passed through to the sync side.
            var sizeFailed = !_appToSyncCommunicator.CreateCryptDirectory(parentPath, data.Name,
                data.OpenExplorer);

            if (sizeFailed)
            {
                return ResponseFailed(nameof(ErrorCode.PathTooLong));
            }

        }
        catch (System.Exception e)
        {
            _logger.Error(e.Message, e);
            return ResponseWithUnknownError();
        }

        return ResponseWithoutError();
    }

    private static CreateContainerResponse ResponseWithUnknownError()
    {
        // The nested collection initializers call Add on the Errors collection the response
        // already holds, so the response type must create that list itself. The empty form "{ }"
        // adds nothing.
        return new CreateContainerResponse
        {
            Errors = { nameof(ErrorCode.Unknown) }
        };
    }

    private static CreateContainerResponse ResponseWithoutError()
    {
        return new CreateContainerResponse
        {
            Errors = { }
        };
    }

    private static CreateContainerResponse ResponseFailed(string errorMessage)
    {
        return new CreateContainerResponse
        {
            Errors = { errorMessage }
        };
    }
}
