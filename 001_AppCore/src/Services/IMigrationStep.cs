/*
 * One synchronous step returning a MigrationResult.
 */
using Common.Infrastructure;

namespace App.Core.Services
{
    [NoIocRegistrationRequired]
    public interface IMigrationStep
    {
        MigrationResult Execute();
    }
}
