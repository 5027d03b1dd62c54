/*
 * Creates the Multifolder table in the multifolder.db database. If that fails, it logs the error
 * and deletes the database file when the file exists, then returns normally, so callers never see
 * the exception.
 */
using Common.Adapter;
using Common.Logging;
using MultifolderFeature.Common.Model;
using System;

namespace MultifolderFeature.Common.DB
{
    public interface IMultifolderDbContext
    {
        void InitializeDatabase();
    }

    public class MultifolderDbContext : IMultifolderDbContext
    {
        private readonly IMultifolderDbConnectionManager _dbConnectionManager;
        private readonly ILogger _logger;
        private readonly IFile _file;

        public MultifolderDbContext(IMultifolderDbConnectionManager dbConnectionManager, ILogger logger, IFile file)
        {
            this._dbConnectionManager = dbConnectionManager;
            this._logger = logger;
            this._file = file;
        }

        public void InitializeDatabase()
        {
            try
            {
                // The using declaration is scoped to the try block, so this connection is disposed
                // before the catch block deletes the file.
                using var connection = _dbConnectionManager.Connection();
                connection.CreateTable<Multifolder>();
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to create database multifolder.db.", ex);
                if (_file.Exists(_dbConnectionManager.GetFullDbPath()))
                {
                    _file.Delete(_dbConnectionManager.GetFullDbPath());
                }
            }
        }
    }
}
