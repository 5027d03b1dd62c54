/*
 * Adds ExcludedMember when the exclusion checker rejects the member's path. The path depends on
 * the member's runtime type: an ApiMember uses its own Path, a LocalMember uses the localPath
 * given to the constructor, and any other type is never excluded.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Core.Services;

namespace Sync.Services
{
    public class ExcludedPathsValidationRule : IValidationRule
    {
        private readonly IExcludedPathChecker _excludedPathChecker;
        private readonly string _localPath;
        private readonly IReadonlyBaseMember _member;

        public ExcludedPathsValidationRule(IReadonlyBaseMember member, string localPath, IExcludedPathChecker excludedPathChecker)
        {
            _member = member;
            _localPath = localPath;
            _excludedPathChecker = excludedPathChecker;
        }

        public ValidationMemberResult Validate()
        {
            var validationMemberResult = new ValidationMemberResult();

            if (PathIsExcluded())
            {
                validationMemberResult.AddValidationError(OperationExecutionError.ExcludedMember);
            }

            return validationMemberResult;
        }

        private bool PathIsExcluded()
        {
            switch (_member)
            {
                // If this guard is false for an ApiMember, the LocalMember case cannot match it
                // either, so the switch reaches default and returns false.
                case ApiMember apiMember when _excludedPathChecker.PathIsExcluded(_member, apiMember.Path):
                case LocalMember _ when _excludedPathChecker.PathIsExcluded(_member, _localPath):
                    return true;

                default:
                    return false;
            }
        }
    }
}
