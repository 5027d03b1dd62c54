/*
 * Answers the UI's request for backup configuration by loading the stored backup settings and
 * copying the fields the UI shows into a BackupConfigurationData reply. If loading or copying
 * throws, the reply reports no configured backup and uses the machine name as its name, so the UI
 * always receives an answer.
 */
using System;
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Hub.Common.MessageData;
using HubMessageNames = Hub.Common.HubMessageNames;

namespace App.Core.HubCommunication.Backup
{
    public class GetBackupConfigurationRequestAction : IHubAction
    {
        private readonly IBackupSettingsJson _backupSettings;
        private readonly IBackupConfigMapper _backupConfigMapper;
        private readonly ILogger _logger;

        public GetBackupConfigurationRequestAction(
            IBackupSettingsJson backupSettings,
            IBackupConfigMapper backupConfigMapper,
            ILogger logger)
        {
            _backupSettings = backupSettings;
            _backupConfigMapper = backupConfigMapper;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var result = new BackupConfigurationData();

            try
            {
                await _backupSettings.Load();

                CopyRelevantBackupInfoToResultData(result);
            }
            catch (Exception exception)
            {
                _logger.Error("GetBackupConfigurationRequestAction failed", exception);

                // A failure part way through copying can leave some fields already set; only
                // HasConfiguredBackup and Name are overwritten here.
                SetResultDataForNotConfiguredBackup(result);
            }

            await channel.Send(HubMessageNames.App2Ui.BackupConfigurationResponse, result);
        }

        private static void SetResultDataForNotConfiguredBackup(BackupConfigurationData result)
        {
            result.HasConfiguredBackup = false;
            result.Name = Environment.MachineName;
        }

        private void CopyRelevantBackupInfoToResultData(BackupConfigurationData result)
        {
            result.HasConfiguredBackup = _backupSettings.HasConfiguredBackup;
            result.Name = _backupSettings.Name;
            result.RemoveDeletedFilesInBackup = _backupSettings.RemoveDeletedFilesInBackup;
            // The frequency enum is cast to its integer value for the message, so the UI side must
            // use the same numbering.
            result.Frequency = (int) _backupSettings.ScheduleFrequency;
            result.HourOfDay = _backupSettings.ScheduledHourOfDay;
            // The day of week comes from the config mapper, which is given the whole settings
            // object rather than a single field.
            result.DayOfWeek = _backupConfigMapper.Map(_backupSettings);
        }
    }
}
