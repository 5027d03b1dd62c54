/*
 * Wraps IMultifolderDbContext.InitializeDatabase as a command, so table creation can be resolved
 * from the container and run through Execute like the other commands.
 */
using Common.Infrastructure;
using MultifolderFeature.Common.DB;

namespace MultifolderFeature.Common.DataAccess
{
    public class InitializeDatabaseCommand : IInitializeDatabaseCommand
    {
        private readonly IMultifolderDbContext _dbContext;

        public InitializeDatabaseCommand(IMultifolderDbContext dbContext) => this._dbContext = dbContext;

        public void Execute() => this._dbContext.InitializeDatabase();
    }
}
