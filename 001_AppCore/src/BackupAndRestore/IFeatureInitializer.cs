namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Loads what backup and restore need from the server before the feature can be used.
    /// </summary>
    public interface IFeatureInitializer
    {
        Task Initialize();
    }
}
