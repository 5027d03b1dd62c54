using App.Core.Migrations;
using App.Core.Services;
using Common.Adapter;
using Common.IoC;
using Common.Logging;
using Pririnor.App.Migrations.Classes;
using System;

namespace Pririnor.App.Migrations
{
    internal class MigrationExecutor : IMigrationExecutor
    {
        private readonly ILogger _logger;
        private readonly IFile _file;

        public MigrationExecutor(ILogger logger, IFile file)
        {
            _logger = logger;
            _file = file;
        }

        public void Execute()
        {
            try
            {
                new AppMigrator(
                    _logger,
                    new After_1_0_0_0_SettingsRepository(_logger, _file),
                    IoCContainer.Resolve<IMigrationProvider>()).ExecuteMigrations();

                // Dependencies are resolved here rather than injected, so the container must be
                // built before Execute is called.
                new ModernAppMigrator(
                        IoCContainer.Resolve<Common.Services.SettingsRepository.ISettingsRepository>(),
                        IoCContainer.Resolve<Common.Services.IAppVersionService>(),
                        IoCContainer.Resolve<ILogger>(),
                        IoCContainer.Resolve<IMigrationProvider>(),
                        IoCContainer.Resolve<ITempFolder>()
                        )
                    .ExecuteMigrations();
            }
            catch (Exception ex)
            {
                _logger?.Warn("Failed to ExecuteMigrations in Program", ex);
            }
        }
    }
}
