using App.Core.Migrations;
using App.Core.Services;
using Common.Adapter;
using Common.Logging;
using System.Collections.Generic;
using Pririnor.App.Migrations._2_4_1_0_To_2_4_2_0;

namespace Pririnor.App.Migrations
{
    public class MigrationProvider : IMigrationProvider
    {
        private readonly ILogger _logger;
        private readonly IFile _file;
        /// <summary>
        /// Passed to steps that locate app-specific data; it matches the folder name used by the
        /// settings file and user database paths.
        /// </summary>
        private const string AppName = "PRIRINOR FenbeNix";

        public MigrationProvider(ILogger logger, IFile file)
        {
            _logger = logger;
            _file = file;
        }

        public IEnumerable<IVersionMigration> GetMigrations()
        {
            yield return new Pririnor_1_0_0_0_To_1_0_1_0_Migration();
            yield return new Pririnor_1_0_1_0_To_1_1_0_0_Migration(_logger);
            yield return new Pririnor_1_1_0_0_To_1_2_0_0_Migration();
            yield return new Pririnor_1_2_0_0_To_1_3_0_0_Migration(_logger, AppName);
            yield return new Pririnor_1_3_0_0_To_1_4_0_0_Migration(_logger, AppName, _file);
            yield return new Pririnor_1_4_0_0_To_1_4_1_0_Migration();
            yield return new Pririnor_1_4_1_0_To_1_4_2_0_Migration();
            yield return new Pririnor_1_4_2_0_To_1_5_0_0_Migration(_logger, AppName);
            yield return new Pririnor_1_5_0_0_To_2_0_0_0_Migration();
            yield return new Pririnor_2_0_0_0_To_2_1_0_0_Migration(_logger);
            yield return new Pririnor_2_1_0_0_To_2_2_0_0_Migration();
        }

        /// <summary>
        /// Several of these migrations resolve dependencies from IoCContainer in field
        /// initializers, so enumerating this sequence needs a built container.
        /// </summary>
        public IEnumerable<IModernVersionMigration> GetMigrationsAfterNetChange()
        {
            yield return new Pririnor_2_2_0_0_To_2_3_0_0_Migration();
            yield return new Pririnor_2_3_0_0_To_2_4_0_0_Migration();
            yield return new Pririnor_2_4_0_0_To_2_4_1_0_Migration();
            // Comes from the _2_4_1_0_To_2_4_2_0 namespace imported above.
            yield return new Pririnor_2_4_1_0_To_2_4_2_0_Migration();
            yield return new Pririnor_2_4_2_0_To_2_5_0_0_Migration();
            yield return new Pririnor_2_5_0_0_To_2_6_0_0_Migration();
        }
    }
}
