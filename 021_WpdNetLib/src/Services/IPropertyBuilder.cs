/*
 * Turns a COM values set into typed property wrappers, one method per property. WpdManager's
 * device load calls the device methods together on a single values set. GetNameForContentType also
 * takes the content type, so the name choice can depend on it. GetType takes an argument, so it
 * overloads object.GetType.
 */
using PortableDeviceApiLib;
using WpdNet.Lib.Model.Properties;
using WpdNet.Lib.Model.Properties.Device;

namespace WpdNet.Lib.Services
{
    public interface IPropertyBuilder
    {
        ContentTypeProperty GetContentType(IPortableDeviceValues values);
        INameProperty GetName(IPortableDeviceValues values);
        INameProperty GetNameForContentType(ContentTypeProperty contentType, IPortableDeviceValues values);
        DeviceTypeProperty GetType(IPortableDeviceValues values);
        SizeProperty GetSize(IPortableDeviceValues values);
        FirmwareVersionProperty GetFirmwareVersion(IPortableDeviceValues values);
        FriendlyNameProperty GetFriendlyNameProperty(IPortableDeviceValues values);
        ManufacturerProperty GetManufacturerProperty(IPortableDeviceValues values);
        ModelProperty GetModelProperty(IPortableDeviceValues values);
        SerialNumberProperty GetSerialNumberProperty(IPortableDeviceValues values);

        ModificationTimeProperty GetModificationTimeProperty(IPortableDeviceValues values);
    }
}
