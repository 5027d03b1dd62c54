namespace Hub.Common.MessageData
{
    /// <summary>
    /// The stored backup settings; Frequency is the ScheduleFrequency value, DayOfWeek a BackupDay value.
    /// </summary>
    public class BackupConfigurationData : IHubMessageData
    {
        public bool HasConfiguredBackup { get; set; }
        public string Name { get; set; }
        public bool RemoveDeletedFilesInBackup { get; set; }
        public int Frequency { get; set; }
        public int HourOfDay { get; set; }
        public int DayOfWeek { get; set; }
    }
}
