/*
 * Second stage of a crypt-enabled resync. It continues with the common sync-folder validation when
 * the folder changed or an error resync was requested. Otherwise it records a
 * CryptFolderChangeNotDone validation error and chains no further step.
 */
using System.Threading.Tasks;
using Common.Adapter;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps;

public class ReSyncWithCryptKeyStep : IInitialSyncStep
{
    private readonly IDirectory _directory;
    public const string ValidationResultId = "CryptFolderChangeNotDone";

    public ReSyncWithCryptKeyStep(IDirectory directory)
    {
        _directory = directory;
    }
    
    public async Task Execute(InitialSyncContext context)
    {
        if (SyncFolderPathChanged(context) || context.IsFolderErrorResync)
        {
            await context.Factory.CreateCommonValidateSyncFolderStep().Execute(context);
        }
        else
        {
            context.SetValidationErrorData(new ValidationErrorData()
            {
                ValidationResultId = ValidationResultId
            });
        }
    }

    private bool SyncFolderPathChanged(InitialSyncContext context)
    {
        // Also counts as changed when the new path does not exist on disk, even if it equals the
        // old one.
        return !context.OldSyncFolderPath.Equals(context.NewSyncFolderPath) || !_directory.Exists(context.NewSyncFolderPath);
    }
}
