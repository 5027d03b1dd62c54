using System;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The backup settings failed validation and were not saved; Error tells why.
    /// </summary>
    [Serializable]
    public class BackupSettingsException : Exception
    {
        public BackupSettingsException(BackupSettingsError error) : base($"The backup settings are invalid: {error}")
        {
            Error = error;
        }

        public BackupSettingsError Error { get; }
    }
}
