/*
 * Disposes the multifolder database connection manager on request. Because the manager is
 * registered as a single instance, this disposes the one manager shared by the repository and the
 * database context.
 */
using MultifolderFeature.Common.DB;

namespace MultifolderFeature.Common.DataAccess
{
    public class DisposeConnectionCommand : IDisposeConnectionCommand
    {
        private readonly IMultifolderDbConnectionManager _dbConnectionManager;

        public DisposeConnectionCommand(IMultifolderDbConnectionManager dbConnectionManager)
        {
            _dbConnectionManager = dbConnectionManager;
        }

        public void Execute()
        {
            _dbConnectionManager.Dispose();
        }
    }
}
