/*
 * Applies backup settings sent by the UI on top of the stored settings, saves them, and replies
 * with a result. The result's only field is a flag for a name error. Disabling automatic backup
 * changes only the schedule, while any other request also updates the name, the delete-removal
 * option and the paths. Exceptions other than BackupSettingsException, including any from loading,
 * propagate out of Execute.
 */
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    public class SaveBackupConfigurationAction : IHubAction
    {
        private readonly IBackupSettingsJson _backupSettingsJson;
        private readonly IBackupConfigMapper _backupConfigMapper;

        public SaveBackupConfigurationAction(IBackupSettingsJson backupSettingsJson, IBackupConfigMapper backupConfigMapper)
        {
            _backupSettingsJson = backupSettingsJson;
            _backupConfigMapper = backupConfigMapper;
        }

        public async Task Execute(HubActionChannel channel)
        {
            SaveBackupConfigurationData backupInfo = channel.GetMessageData<SaveBackupConfigurationData>();
            await ConfigureSettingsFromData(backupInfo);

            // Only Save is guarded. A BackupSettingsException sends HasNameError true, and success
            // sends false.
            try
            {
                await _backupSettingsJson.Save();
            }
            catch (BackupSettingsException)
            {
                // Every settings error is a name error: empty, invalid or too long.
                await SendResult(channel, true);
                return;
            }

            await SendResult(channel, false);
        }

        private static async Task SendResult(HubActionChannel channel, bool hasNameError)
        {
            await channel.Send(HubMessageNames.App2Ui.SaveBackupConfigurationResult, new SaveBackupConfigurationResultData
            {
                HasNameError = hasNameError
            });
        }

        private async Task ConfigureSettingsFromData(SaveBackupConfigurationData data)
        {
            // Loading first means fields this request does not set keep their stored values when
            // saved.
            await _backupSettingsJson.Load();
            // Disabling automatic backup sets ScheduleFrequency to Never and returns without
            // touching the name, paths or day and hour.
            if (data.IsAutomaticBackup && data.IsAutomaticBackupEnabled == false)
            {
                _backupSettingsJson.ScheduleFrequency = ScheduleFrequency.Never;
            }
            else
            {
                // The hour comes straight from the request, while frequency and weekday come from
                // mapping the request's BackupDay.
                if (data.IsAutomaticBackup)
                {
                    _backupSettingsJson.ScheduledHourOfDay = data.BackupTime;

                    BackupConfigMapResult resultData = _backupConfigMapper.Map(data.BackupDay);

                    _backupSettingsJson.ScheduleFrequency = resultData.ScheduleFrequency;
                    _backupSettingsJson.ScheduledDayOfWeek = resultData.ScheduledDayOfWeek;
                }

                // This block runs for manual configurations and for enabled automatic ones alike.
                _backupSettingsJson.Name = data.Name;
                _backupSettingsJson.RemoveDeletedFilesInBackup = data.RemoveDeletedFilesInBackup;
                _backupSettingsJson.SetRootPaths(data.BackupRootPaths);
                _backupSettingsJson.SetBackupFilePaths(data.BackupFilePaths);
            }
        }
    }
}
