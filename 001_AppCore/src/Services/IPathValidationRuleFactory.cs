/*
 * Returns an IValidationRule for a member and a local path string.
 */
using Common.DB.Models.BaseModels;
using Core.Services;

namespace App.Core.Services
{
    public interface IPathValidationRuleFactory
    {
        IValidationRule GetPathValidationRule(IReadonlyBaseMember member, string localPath);
    }
}
