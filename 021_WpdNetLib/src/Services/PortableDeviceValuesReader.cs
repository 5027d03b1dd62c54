/*
 * Reads string, GUID and signed 64-bit values out of a WPD value collection, turning each property
 * wrapper into a property key. Errors from the COM getters are not caught here; PropertyBuilder
 * catches them for most of its reads.
 */
namespace WpdNet.Lib.Services
{
    using System;
    using PortableDeviceApiLib;
    using WpdNet.Lib.Model.Properties.Base;

    public class PortableDeviceValuesReader : IPortableDeviceValuesReader
    {
        public string GetStringPropertyValue(IPortableDeviceValues properties, IBaseWpdProperty propertyWrapper)
        {
            _tagpropertykey convertedProperty = CreateProperty(propertyWrapper);
            properties.GetStringValue(ref convertedProperty, out string value);
            return value;
        }

        public Guid GetGuidPropertyValue(IPortableDeviceValues properties, IBaseWpdProperty propertyWrapper)
        {
            _tagpropertykey convertedProperty = CreateProperty(propertyWrapper);
            properties.GetGuidValue(ref convertedProperty, out Guid value);
            return value;
        }

        public long GetLongPropertyValue(IPortableDeviceValues properties, IBaseWpdProperty propertyWrapper)
        {
            _tagpropertykey convertedProperty = CreateProperty(propertyWrapper);
            // Used by PropertyBuilder for object sizes and the device type.
            properties.GetSignedLargeIntegerValue(ref convertedProperty, out long value);
            return value;
        }

        private _tagpropertykey CreateProperty(IBaseWpdProperty propertyWrapper)
        {
            // The wrapper's FormatId and PositionId become the key's fmtid and pid, the two parts
            // that name a WPD property.
            return new _tagpropertykey { fmtid = propertyWrapper.FormatId, pid = propertyWrapper.PositionId };
        }
    }
}
