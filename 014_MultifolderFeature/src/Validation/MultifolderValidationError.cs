/*
 * Error kinds a multifolder validation can report, from a generic failure to write, drive, crypt
 * and name problems.
 */
namespace MultifolderFeature.Validation;

public enum MultifolderValidationError
{
    GenericFailure,
    FolderNotWritable,
    FolderOnFat32Drive,
    FolderNotOnLocalDrive,
    CryptConflict,
    FolderRelatedToMultifolder,
    ExistingName,
    ExistingFile
}
