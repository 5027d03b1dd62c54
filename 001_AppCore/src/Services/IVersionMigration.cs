/*
 * Defines an obsolete migration between two version strings, together with its flag-based result.
 */
using System;

namespace App.Core.Services
{
    /// <summary>
    /// Success is zero and so has no bit. Test Failed or FailedCritical with a mask, and test
    /// Success by equality.
    /// </summary>
    [Flags]
    public enum MigrationResult
    {
        Success = 0,
        Failed = 1,
        FailedCritical = 2
    }

    [Obsolete("Use IModernVersionMigration.")]
    public interface IVersionMigration
    {
        string FromVersion { get; }
        string ToVersion { get; }

        MigrationResult Execute();
    }
}
