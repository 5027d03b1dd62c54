namespace Core.Sync
{
    /// <summary>
    /// The root one sync run works on: the main sync folder, or an extra folder (IsMultifolder)
    /// with its own luid, local path and remote path.
    /// </summary>
    public class SyncRunRootData
    {
        public string Luid { get; set; }

        public bool IsMultifolder { get; set; }

        public string LocalRootPath { get; set; }

        public string ApiRootPath { get; set; }
    }
}
