/*
 * Carries the outcome of the pre-recursion step for one folder back to the traversal.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Core.Services;

namespace Sync.Services
{
    public class PreRecursionResult
    {
        public PreRecursionResult(List<LocalMember> children, ValidationMemberResult validationMemberResult,
            Subscription subscription, bool canBeSynced, bool @break)
        {
            ValidationMemberResult = validationMemberResult;
            Subscription = subscription;
            CanBeSynced = canBeSynced;
            Break = @break;
            Children = children;
        }

        /// <summary>
        /// When true, the caller should not descend into this folder; Children is null in every
        /// such result.
        /// </summary>
        public bool Break { get; }
        public bool CanBeSynced { get; }
        public Subscription Subscription { get; }
        public ValidationMemberResult ValidationMemberResult { get; }
        public List<LocalMember> Children { get; }
    }
}
