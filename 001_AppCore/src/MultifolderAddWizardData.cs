namespace App.Core
{
    /// <summary>
    /// What the add-multifolder wizard opens with: the local folder, its remote path, and whether
    /// the folder is merged with an existing remote one.
    /// </summary>
    public class MultifolderAddWizardData
    {
        public string LocalPath { get; set; }
        public string RemotePath { get; set; }
        public bool IsMerge { get; set; }
        public bool IsOnboarding { get; set; }
    }
}
