/*
 * Fails with FolderOnFat32Drive when the drive holding the path's root reports the format "FAT32".
 * The comparison is exact and case-sensitive, so every other reported format passes.
 */
using Common.Adapter;

namespace MultifolderFeature.Validation.ValidationRules;

public class NotOnFat32DriveRule : IMultifolderValidationRule
{
    private readonly IDriveInfoFactory _driveInfoFactory;
    private const string Fat32Format = "FAT32";

    public NotOnFat32DriveRule(IDriveInfoFactory driveInfoFactory)
    {
        _driveInfoFactory = driveInfoFactory;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        var rootDirectoryInfo = context.DirectoryInfo.Root;

        return new MultifolderValidationResult(_driveInfoFactory.NewDriveInfo(rootDirectoryInfo.Name).DriveFormat != Fat32Format,
            MultifolderValidationError.FolderOnFat32Drive);
    }
}
