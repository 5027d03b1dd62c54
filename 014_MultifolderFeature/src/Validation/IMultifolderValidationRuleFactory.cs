/*
 * Factory with one method per multifolder validation rule, each returning an
 * IMultifolderValidationRule. The rules cover folder contents, links, relations to alias roots,
 * multifolders and teamfolders, system and public folders, path length, names, readability,
 * writability, other sync providers, drive type, crypt names and prefixes, sync state, blacklisted
 * names and remote files.
 */
namespace MultifolderFeature.Validation;

public interface IMultifolderValidationRuleFactory
{
    IMultifolderValidationRule GetNoFilesRule();
    IMultifolderValidationRule GetNoSymlinkRule();
    IMultifolderValidationRule GetNotRelatedToAliasRootRule();
    IMultifolderValidationRule GetNotExistingNameRule();
    IMultifolderValidationRule GetNotRelatedToMultifolderRule();
    IMultifolderValidationRule GetNotRelatedToTeamfolderRule();
    IMultifolderValidationRule GetNoSystemFolderRule();
    IMultifolderValidationRule GetNotPathTooLongRule();
    IMultifolderValidationRule GetNoFenbeNixNameRule();
    IMultifolderValidationRule GetNoFileSystemLinkRule();
    IMultifolderValidationRule GetNotReadableFolderRule();
    IMultifolderValidationRule GetNoOtherSyncProviderRule();
    IMultifolderValidationRule GetNotWritableFolderRule();
    IMultifolderValidationRule GetNotOnFat32DriveRule();
    IMultifolderValidationRule GetNotOnLocalDriveRule();
    IMultifolderValidationRule GetConflictWithMultifolderCryptNameRule();
    IMultifolderValidationRule GetNoPublicFoldersRule();
    IMultifolderValidationRule GetNoFolderNameWithCryptPrefixRule();
    /// <summary>
    /// These last three are factory methods returning a rule like the others, despite lacking the
    /// Get prefix.
    /// </summary>
    IMultifolderValidationRule GetSyncNotDisabled();
    IMultifolderValidationRule NoBlacklistedNameRule();
    IMultifolderValidationRule RemoteNotFileRule();
}
