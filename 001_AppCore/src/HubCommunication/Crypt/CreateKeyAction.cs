/*
 * Checks a new key's password and its repeat, and creates the user key only when no error is
 * found. Either way, the request object is sent back as the answer with its Errors set, and the
 * error count is logged.
 */
using System.Linq;
using System.Threading.Tasks;
using App.Core.Crypt.UserKeyController;
using Common.Logging;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.Crypt;

public class CreateKeyAction : IHubAction
{
    private readonly IUserKeyController _userKeyController;
    private readonly IPasswordValidation _passwordValidation;
    private readonly ILogger _logger;

    public CreateKeyAction(IUserKeyController userKeyController, IPasswordValidation passwordValidation, ILogger logger)
    {
        _userKeyController = userKeyController;
        _passwordValidation = passwordValidation;
        _logger = logger;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var data = channel.GetMessageData<KeyData>();
        var errors = _passwordValidation.GetErrors(data.Password, data.PasswordRepeat);

        // Generate runs only on an empty error list, using the requested backup directory and
        // password.
        if (!errors.Any())
        {
            _userKeyController.Generate(data.BackupDirectory, data.Password);
        }

        // The errors are echoed on the same KeyData that came in, so the answer repeats the
        // request fields.
        data.Errors = errors;

        await channel.Send(App2Ui.CreateKeyResponse, data);

        _logger.Info($"Create key - Errors: {errors.Count}");
    }
}
