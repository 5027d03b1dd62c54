/*
 * Builds an entry's full path by appending the platform's directory separator and the entry's name
 * to the parent's full path.
 */
namespace WpdNet.Lib.Services
{
    using System.IO;
    using System.Text;
    using WpdNet.Lib.Misc;
    using WpdNet.Lib.Model;
    using WpdNet.Lib.Model.Properties;

    public class ConditionalPropertyBuilder : IConditionalPropertyBuilder
    {
        public string CreateFullPathForNewItem(WpdEntry parentItem, WpdEntry newItem)
        {
            if (newItem == null)
            {
                return string.Empty;
            }

            var fullPath = new StringBuilder();

            // A null parent starts the path empty, so the path holds only the new item's separator
            // and name.
            if (null != parentItem)
            {
                fullPath.Append(parentItem.FullPath);
            }

            fullPath.Append(GetAppropriateNameForDeviceItem(newItem));

            return fullPath.ToString();
        }

        private string GetAppropriateNameForDeviceItem(WpdEntry item)
        {
            if (item.ContentType == null)
            {
                return string.Empty;
            }

            // Functional objects, and entries without a content type, add nothing and so take the
            // parent's path unchanged.
            if (item.ContentType.Type == ItemContentType.FunctionalObject)
            {
                return string.Empty;
            }

            var separator = Path.DirectorySeparatorChar;
            // With a parent path \DCIM and the name IMG_1.jpg, this returns \IMG_1.jpg, and the
            // caller builds \DCIM\IMG_1.jpg.
            return separator + item.Name.Value;
        }
    }
}
