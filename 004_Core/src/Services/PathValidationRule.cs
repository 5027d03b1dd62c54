/*
 * Builds a validation result for one member's local path. The path validator runs the folder or
 * the file length check, and a PathTooLongException from it becomes a PathTooLong error instead of
 * leaving Validate.
 */
using System.IO;
using Common.Adapter.PathTooLongValidator;
using Common.DB.Models.BaseModels;
using Common.Enumerations;

namespace Core.Services
{
    /// <summary>
    /// Checks the member's local path against the directory or file length limit, by the member's
    /// kind.
    /// </summary>
    public class PathValidationRule : IValidationRule
    {
        private readonly IReadonlyBaseMember _member;
        private readonly string _localPath;
        private readonly IPathTooLongValidator _pathTooLongValidator;

        public PathValidationRule(IReadonlyBaseMember member, string localPath, IPathTooLongValidator pathTooLongValidator)
        {
            _member = member;
            _localPath = localPath;
            _pathTooLongValidator = pathTooLongValidator;
        }

        public ValidationMemberResult Validate()
        {
            var validationMemberResult = new ValidationMemberResult();
            try
            {
                if (_member.IsFolder)
                {
                    _pathTooLongValidator.ValidateDirPathLength(_localPath);
                }
                else
                {
                    _pathTooLongValidator.ValidateFilePathLength(_localPath);
                }
            }
            catch (PathTooLongException)
            {
                // Only PathTooLongException is turned into an error; any other exception from the
                // validator goes on to the caller.
                validationMemberResult.AddValidationError(OperationExecutionError.PathTooLong);
            }

            // A result with no error added counts as valid, because IsValid checks for an empty
            // error list.
            return validationMemberResult;
        }
    }
}
