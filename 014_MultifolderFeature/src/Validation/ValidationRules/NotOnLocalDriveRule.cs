/*
 * Passes only for a path that is not on the network, is on a fixed drive and is not on a USB hard
 * drive; any other combination fails with FolderNotOnLocalDrive.
 */
using Common.Adapter;
using Common.Logging;
using App.Core.Utils.HardDriveManager;

namespace MultifolderFeature.Validation.ValidationRules;

public class NotOnLocalDriveRule : IMultifolderValidationRule
{
    private readonly IPath _pathAdapter;
    private readonly IHardDriveManager _hardDriveManager;
    private readonly ILogger _logger;

    public NotOnLocalDriveRule(
        IPath pathAdapter,
        IHardDriveManager hardDriveManager,
        ILogger logger)
    {
        _pathAdapter = pathAdapter;
        _hardDriveManager = hardDriveManager;
        _logger = logger;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        var isInNetwork = _pathAdapter.IsInNetwork(context.Path);
        var isFixedDrive = _hardDriveManager.IsFixedDrive(context.Path);
        bool isUsbHarddrive;
        // Only the USB check is guarded: its exception is logged and becomes a GenericFailure.
        // Exceptions from the network and fixed-drive checks are not caught here.
        try
        {
            isUsbHarddrive = _hardDriveManager.IsUsbHarddrive(context.Path);
        }
        catch (Exception e)
        {
            _logger.Error("Failed to check if " + context.Path + " is a USB hard drive", e);
            return new MultifolderValidationResult(false, MultifolderValidationError.GenericFailure);
        }

        return new MultifolderValidationResult(!isInNetwork && isFixedDrive && !isUsbHarddrive, MultifolderValidationError.FolderNotOnLocalDrive);
    }
}
