/*
 * A single parameterless void Execute.
 */
namespace App.Core.Migrations
{
    public interface IMigrationExecutor
    {
        void Execute();
    }
}
