namespace Hub.Common.MessageData
{
    /// <summary>
    /// The check states of a BackupTreeNode as the UI names them.
    /// </summary>
    public static class BackupTreeCheckState
    {
        public const string Checked = "checked";
        public const string Unchecked = "unchecked";
        public const string Mixed = "mixed";
    }
}
