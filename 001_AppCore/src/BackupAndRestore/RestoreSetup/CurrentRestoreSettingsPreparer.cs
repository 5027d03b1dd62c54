/*
 * Copies a restore setup into the shared current restore settings. Three injected services each
 * work out one value from the same config: the selected items, their total count and their byte
 * size. The backup and the target path are copied straight across.
 */
namespace App.Core.BackupAndRestore.RestoreSetup;

    public class CurrentRestoreSettingsPreparer : ICurrentRestoreSettingsPreparer
    {
        private readonly ICurrentRestoreSettings _currentRestoreSettings;
        private readonly IRestoreItemSelectionBuilder _restoreItemSelectionBuilder;
        private readonly IRestoreSizeCalculator _restoreSizeCalculator;
        private readonly IRestoreItemCounter _restoreItemCounter;

        public CurrentRestoreSettingsPreparer(ICurrentRestoreSettings currentRestoreSettings,
            IRestoreItemSelectionBuilder restoreItemSelectionBuilder, IRestoreSizeCalculator restoreSizeCalculator, IRestoreItemCounter restoreItemCounter)
        {
            _currentRestoreSettings = currentRestoreSettings;
            _restoreItemSelectionBuilder = restoreItemSelectionBuilder;
            _restoreSizeCalculator = restoreSizeCalculator;
            _restoreItemCounter = restoreItemCounter;
        }

        /// <summary>
        /// Each call overwrites all five settings, so nothing from an earlier preparation survives.
        /// </summary>
        public void PrepareCurrentRestoreSettings(RestoreSetupConfig restoreSetupConfig)
        {
            _currentRestoreSettings.RestoreItems = _restoreItemSelectionBuilder.BuildRestoreItemSelection(restoreSetupConfig);
            _currentRestoreSettings.TotalRestoreCount = _restoreItemCounter.Count(restoreSetupConfig);
            _currentRestoreSettings.TotalRestoreSize = _restoreSizeCalculator.CalculateRestoreSize(restoreSetupConfig);
            // Backup and RestorePath are copied as they are and may be null, since both are
            // nullable on the config.
            _currentRestoreSettings.CurrentBackup = restoreSetupConfig.Backup;
            _currentRestoreSettings.SelectedRestorePath = restoreSetupConfig.RestorePath;
        }
    }
