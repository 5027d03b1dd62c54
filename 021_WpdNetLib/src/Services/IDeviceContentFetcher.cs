/*
 * Hands out COM interfaces for a root device: content, properties, values and resources. It also
 * gives an id enumeration under an entry and one item's values.
 */
using PortableDeviceApiLib;
using WpdNet.Lib.Model;

namespace WpdNet.Lib.Services
{
    public interface IDeviceContentFetcher
    {
        IPortableDeviceContent GetDeviceContent(WpdRootEntry device);

        IPortableDeviceProperties GetPortableDeviceProperties(WpdRootEntry device);

        IPortableDeviceValues GetPortableDeviceValues(WpdRootEntry device);

        IPortableDeviceResources GetPortableDeviceResources(WpdRootEntry device);

        IEnumPortableDeviceObjectIDs GetObjectIdEnumerationForItem(IPortableDeviceContent content, BaseWpdEntry item);

        IPortableDeviceValues GetDeviceItemValues(WpdEntry item, IPortableDeviceContent content);
    }
}
