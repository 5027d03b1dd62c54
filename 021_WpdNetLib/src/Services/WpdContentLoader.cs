/*
 * Loads a connected device's object tree into its entries by walking the WPD content depth first.
 * Each level clears the parent's Children and enumerates the object ids below it one at a time.
 * For each id it builds a WpdEntry with content type, name and full path, plus size and
 * modification time for anything that is neither a folder nor a functional object. It then
 * recurses into folders and functional objects. A child's full path is built from its parent's
 * FullPath, so a parent must be complete before its children, which the top-down walk ensures. The
 * token is checked before every level and every object, so cancellation leaves the tree partly
 * loaded.
 */
namespace WpdNet.Lib.Services
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using PortableDeviceApiLib;
    using WpdNet.Lib.Exception;
    using WpdNet.Lib.Model;
    using WpdNet.Lib.Model.Properties;

    public class WpdContentLoader : IWpdContentLoader
    {
        private readonly IPropertyBuilder _propertyBuilder;
        private readonly IDeviceContentFetcher _deviceContentFetcher;
        private readonly IConditionalPropertyBuilder _conditionalPropertyBuilder;

        public WpdContentLoader(IPropertyBuilder propertyBuilder,
            IDeviceContentFetcher deviceContentFetcher,
            IConditionalPropertyBuilder conditionalPropertyBuilder)
        {
            _propertyBuilder = propertyBuilder;
            _deviceContentFetcher = deviceContentFetcher;
            _conditionalPropertyBuilder = conditionalPropertyBuilder;
        }

        public async Task LoadItemsForDeviceAsync(WpdRootEntry device, CancellationToken token)
        {
            if (!device.IsConnected)
            {
                throw new WpdNotConnectedException();
            }

            var startTime = DateTime.Now;
            // One content object is fetched here and shared by the whole walk.
            var content = _deviceContentFetcher.GetDeviceContent(device);
            await LoadItemsForItemWrapperAsync(device, content, token);

            var runTime = DateTime.Now - startTime;
        }

        private async Task LoadItemsForItemWrapperAsync(BaseWpdEntry parentItem, IPortableDeviceContent content, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            // Clearing first makes a reload replace the children instead of adding duplicates.
            parentItem.Children.Clear();

            var objectIdsForParentItem = _deviceContentFetcher.GetObjectIdEnumerationForItem(content, parentItem);

            string objectId;

            while ((objectId = FetchNextObjectId(objectIdsForParentItem)) != null)
            {
                token.ThrowIfCancellationRequested();

                WpdEntry item = CreateNewItemWithProperties(parentItem, content, objectId);

                parentItem.Children.Add(item);

                if (IsDirectoryOrFunctionalObject(item.ContentType))
                {
                    // Recursion depth follows folder depth on the device; the walk runs
                    // synchronously, as it awaits only itself.
                    await LoadItemsForItemWrapperAsync(item, content, token);
                }
            }
        }

        private WpdEntry CreateNewItemWithProperties(BaseWpdEntry parentItem, IPortableDeviceContent content, string objectId)
        {
            var item = new WpdEntry(objectId);

            var values = _deviceContentFetcher.GetDeviceItemValues(item, content);

            item.ContentType = _propertyBuilder.GetContentType(values);

            // Folders and functional objects get no size or modification time, so those properties
            // stay unset.
            if (!IsDirectoryOrFunctionalObject(item.ContentType))
            {
                item.Size = _propertyBuilder.GetSize(values);
                item.ModificationTime = _propertyBuilder.GetModificationTimeProperty(values);
            }

            item.Name = _propertyBuilder.GetNameForContentType(item.ContentType, values);
            // The device root is not a WpdEntry, so top-level items get a null parent and a path
            // of just the separator plus their name.
            item.FullPath = _conditionalPropertyBuilder.CreateFullPathForNewItem(parentItem as WpdEntry, item);
            return item;
        }

        /// <summary>
        /// Asks for one id per call. The end of the enumeration, or an empty or whitespace id,
        /// yields null and ends the caller's loop, so a blank id also stops the listing of the
        /// siblings after it.
        /// </summary>
        private string FetchNextObjectId(IEnumPortableDeviceObjectIDs objectIds)
        {
            uint fetched = 0;
            objectIds.Next(1, out string objectId, ref fetched);

            if (fetched > 0 && !string.IsNullOrWhiteSpace(objectId))
            {
                return objectId;
            }

            return null;
        }

        private bool IsDirectoryOrFunctionalObject(ContentTypeProperty contentTypeProperty)
        {
            // Both kinds are treated as containers whose children are loaded.
            return contentTypeProperty.Type == Misc.ItemContentType.FunctionalObject
                   || contentTypeProperty.Type == Misc.ItemContentType.Folder;
        }
    }
}
