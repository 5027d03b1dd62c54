/*
 * Builds a fresh PathValidationRule for each member and local path, handing every rule the one
 * path-too-long validator given to the factory.
 */
using Common.Adapter.PathTooLongValidator;
using Common.DB.Models.BaseModels;
using Core.Services;

namespace App.Core.Services
{
    public class PathValidationRuleFactory : IPathValidationRuleFactory
    {
        private readonly IPathTooLongValidator _pathTooLongValidator;

        public PathValidationRuleFactory(IPathTooLongValidator pathTooLongValidator)
        {
            _pathTooLongValidator = pathTooLongValidator;
        }

        /// <summary>
        /// No caching: two calls with the same arguments give two separate rules.
        /// </summary>
        public IValidationRule GetPathValidationRule(IReadonlyBaseMember member, string localPath)
        {
            return new PathValidationRule(member, localPath, _pathTooLongValidator);
        }
    }
}
