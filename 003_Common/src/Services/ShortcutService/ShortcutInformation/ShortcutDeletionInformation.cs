namespace Common.Services.ShortcutService.ShortcutInformation
{
    /// <summary>
    /// One Explorer entry to remove, named the way ShortcutCreationInformation created it.
    /// </summary>
    public class ShortcutDeletionInformation
    {
        public string Clsid { get; set; }
        public string LinkName { get; set; }
    }
}
