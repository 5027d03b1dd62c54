/*
 * One row of the multifolder list; date added and size are already text.
 */
namespace Hub.Common.MessageData.Multifolder
{
    public class MultifolderListItem
    {
        public string FolderName { get; set; }
        public string FolderPath { get; set; }
        public string DateAdded { get; set; }
        public string FolderSize { get; set; }
    }
}
