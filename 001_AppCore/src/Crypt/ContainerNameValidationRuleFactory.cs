/*
 * Builds the ordered set of name checks for a new crypt container folder, resolving each rule's
 * services from the IoC container, and defines the error codes those checks report.
 */
using Common.Adapter;
using Common.IoC;
using Common.UserManagement;
using Core.API;
using Core.Services;
using System.Collections.Generic;

namespace App.Core.Crypt
{
    public class ContainerNameValidationRuleFactory: IContainerNameValidationRuleFactory
    {
        /// <summary>
        /// Rules are produced lazily through yield, so a rule and its resolved services are created
        /// only when the caller advances to it. The order is fixed: the character check comes
        /// first, the local existence check second, the remote lookup third and the reserved-name
        /// check last.
        /// </summary>
        public IEnumerable<IContainerNameValidationRule> GetValidationRules(string parentPath, string cryptFolderName)
        {
            yield return new InvalidCharValidationRule(cryptFolderName, IoCContainer.Resolve<IPath>());
            yield return new ElementExistsValidationRule(parentPath, cryptFolderName, IoCContainer.Resolve<IDirectory>(), IoCContainer.Resolve<IFile>());
            yield return new ElementExistsRemotelyValidationRule(parentPath, cryptFolderName, IoCContainer.Resolve<ISyncDirInfoProvider>(), IoCContainer.Resolve<IUserCache>(), IoCContainer.Resolve<IWebExceptionAnalyzer>());
            yield return new ReservedNameValidationRule(cryptFolderName);
        }
    }
    public static class ContainerNameValidationError
    {
        public static string NoError => string.Empty;
        /// <summary>
        /// Each named code equals its own name through nameof. For example, ReservedName holds
        /// "ReservedName". NoError is what the validator returns when every rule passes.
        /// </summary>
        public const string Unknown = nameof(Unknown);
        public const string PathTooLong = nameof(PathTooLong);
        public const string PathInvalid = nameof(PathInvalid);
        public const string FolderAlreadyExists = nameof(FolderAlreadyExists);
        public const string FolderAlreadyExistsRemotely = nameof(FolderAlreadyExistsRemotely);
        public const string ReservedName = nameof(ReservedName);
    }
}
