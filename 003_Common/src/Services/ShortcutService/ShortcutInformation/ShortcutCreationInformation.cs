namespace Common.Services.ShortcutService.ShortcutInformation
{
    /// <summary>
    /// One Explorer entry to create: a navigation-pane provider (by Clsid) or a favourites link (by
    /// LinkName), both pointing at TargetFolderPath.
    /// </summary>
    public class ShortcutCreationInformation
    {
        public string Clsid { get; set; }
        public string DisplayName { get; set; }
        public string LinkName { get; set; }
        public string TargetFolderPath { get; set; }
        public string IconPath { get; set; }
    }
}
