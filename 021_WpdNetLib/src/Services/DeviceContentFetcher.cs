/*
 * Wraps the WPD COM calls that reach a device's content, property, value and transfer interfaces,
 * each returning the out parameter of one call. The public methods chain: GetPortableDeviceValues
 * goes through GetPortableDeviceProperties, which goes through GetDeviceContent. Each of these
 * calls therefore asks the device object for a fresh content interface. GetDeviceItemValues reads
 * an item's values in two steps: it first asks which keys the item supports, then fetches the
 * values for exactly those keys.
 */
namespace WpdNet.Lib.Services
{
    using PortableDeviceApiLib;
    using WpdNet.Lib.Misc;
    using WpdNet.Lib.Model;

    public class DeviceContentFetcher : IDeviceContentFetcher
    {
        public IPortableDeviceContent GetDeviceContent(WpdRootEntry device)
        {
            device.ComDeviceObject.Content(out IPortableDeviceContent deviceContent);
            return deviceContent;
        }

        public IPortableDeviceProperties GetPortableDeviceProperties(WpdRootEntry device)
        {
            GetDeviceContent(device).Properties(out IPortableDeviceProperties portableDeviceProperties);
            return portableDeviceProperties;
        }

        public IPortableDeviceValues GetPortableDeviceValues(WpdRootEntry device)
        {
            // Null is passed for the key collection, which in WPD asks for all properties, and the
            // values are read for the root entry's Id.
            GetPortableDeviceProperties(device).GetValues(device.Id, null, out IPortableDeviceValues portableDeviceValues);
            return portableDeviceValues;
        }

        public IPortableDeviceResources GetPortableDeviceResources(WpdRootEntry device)
        {
            // This resources interface is the one DeviceTransferor uses to open a data stream on
            // an object.
            GetDeviceContent(device).Transfer(out IPortableDeviceResources portableDeviceResources);
            return portableDeviceResources;
        }

        public IEnumPortableDeviceObjectIDs GetObjectIdEnumerationForItem(IPortableDeviceContent content, BaseWpdEntry item)
        {
            // Flags 0 and a null filter enumerate only the direct children of the item;
            // WpdContentLoader walks deeper levels itself.
            content.EnumObjects(0, item.Id, null, out IEnumPortableDeviceObjectIDs objectIds);
            return objectIds;
        }

        /// <summary>
        /// All three steps use the content object passed in by the caller, so a whole tree walk can
        /// share one content object.
        /// </summary>
        public IPortableDeviceValues GetDeviceItemValues(WpdEntry item, IPortableDeviceContent content)
        {
            IPortableDeviceProperties properties = GetPortableDevicePropertes(content);
            // Only supported keys are requested, so GetValues is not asked for properties the
            // object lacks.
            IPortableDeviceKeyCollection keys = GetSupportedPropertiesForItem(item, properties);
            return GetValuesForKeysForItem(item, properties, keys);
        }


        private IPortableDeviceProperties GetPortableDevicePropertes(IPortableDeviceContent content)
        {
            content.Properties(out IPortableDeviceProperties properties);
            return properties;
        }

        private IPortableDeviceKeyCollection GetSupportedPropertiesForItem(WpdEntry item, IPortableDeviceProperties properties)
        {
            properties.GetSupportedProperties(item.Id, out IPortableDeviceKeyCollection keys);
            return keys;
        }

        private IPortableDeviceValues GetValuesForKeysForItem(WpdEntry item, IPortableDeviceProperties properties, IPortableDeviceKeyCollection keys)
        {
            properties.GetValues(item.Id, keys, out IPortableDeviceValues values);
            return values;
        }
    }
}
