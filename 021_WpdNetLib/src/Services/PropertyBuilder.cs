/*
 * Builds typed property objects for device and item entries from a WPD value collection, reading
 * raw values through the injected reader. Most getters fall back to a default when the read
 * throws: "UNKNOWN" for strings, 0 for longs and Guid.Empty for the content type. The two name
 * getters are the exception and let reader errors propagate. Content type and device type are
 * mapped through static lookup tables, with values not in a table becoming Unknown. Modification
 * times are parsed by the injected date parser, which supplies its own fallback.
 */
namespace WpdNet.Lib.Services
{
    using System;
    using System.Linq;
    using PortableDeviceApiLib;
    using WpdNet.Lib.Misc;
    using WpdNet.Lib.Model.Properties;
    using WpdNet.Lib.Model.Properties.Base;
    using WpdNet.Lib.Model.Properties.Device;

    public class PropertyBuilder : IPropertyBuilder
    {
        private readonly IDateTimeParser _dateTimeParser;
        private readonly IPortableDeviceValuesReader _portableDeviceValuesReader;

        public PropertyBuilder(IDateTimeParser dateTimeParser, IPortableDeviceValuesReader portableDeviceValuesReader)
        {
            _dateTimeParser = dateTimeParser;
            _portableDeviceValuesReader = portableDeviceValuesReader;
        }

        /// <summary>
        /// Any exception from the reader, such as a key the values lack, returns the default; every
        /// caller here relies on "UNKNOWN".
        /// </summary>
        private string GetStringPropertyValueOrDefault(IPortableDeviceValues values, IBaseWpdProperty property, string defaultString = "UNKNOWN")
        {
            try
            {
                return _portableDeviceValuesReader.GetStringPropertyValue(values, property);
            }
            catch
            {
                return defaultString;
            }
        }

        /// <summary>
        /// Used for sizes and the device type; any read error yields the given default, 0 for every
        /// caller here.
        /// </summary>
        private long GetLongPropertyValueOrDefault(IPortableDeviceValues values, IBaseWpdProperty property, long defaultValue = 0)
        {
            try
            {
                return _portableDeviceValuesReader.GetLongPropertyValue(values, property);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// No default value is built in; the only caller passes Guid.Empty.
        /// </summary>
        private Guid GetGuidPropertyValueOrDefault(IPortableDeviceValues values, IBaseWpdProperty property, Guid defaultValue)
        {
            try
            {
                return _portableDeviceValuesReader.GetGuidPropertyValue(values, property);
            }
            catch
            {
                return defaultValue;
            }
        }

        public ContentTypeProperty GetContentType(IPortableDeviceValues values)
        {
            var property = new ContentTypeProperty();
            // A missing content type becomes Guid.Empty, which maps to Unknown unless the table
            // holds that key.
            property.Value = GetGuidPropertyValueOrDefault(values, property, Guid.Empty);

            // The lookup key is the GUID as an upper-case string in its default hyphenated form
            // without braces; the table's keys must be written that way to match.
            if (ContentTypeProperty.GuidValueItemContentTypeMap.ContainsKey(property.Value.ToString().ToUpper()))
            {
                property.Type = ContentTypeProperty.GuidValueItemContentTypeMap[property.Value.ToString().ToUpper()];
            }
            else
            {
                property.Type = ItemContentType.Unknown;
            }

            return property;
        }

        public INameProperty GetName(IPortableDeviceValues values)
        {
            var property = new NameProperty();
            // Unlike the getters that use the OrDefault helpers, a read failure here is not
            // caught.
            property.Value = _portableDeviceValuesReader.GetStringPropertyValue(values, property);
            return property;
        }

        public INameProperty GetNameForContentType(ContentTypeProperty contentType, IPortableDeviceValues values)
        {
            INameProperty nameProperty;
            // Functional objects take their name from NameProperty, all other content types from
            // AlternativeNameProperty.
            if (StaticHelper.IsContentTypeFunctionalObject(contentType))
            {
                nameProperty = new NameProperty();
            }
            else
            {
                nameProperty = new AlternativeNameProperty();
            }

            // A read failure here propagates to the caller before the extension is worked out.
            nameProperty.Value = _portableDeviceValuesReader.GetStringPropertyValue(values, nameProperty);
            nameProperty.FileNameExtension = ExtractFilenameForContentType(contentType, nameProperty.Value);
            return nameProperty;
        }

        /// <summary>
        /// The extension is the lowercased text after the last dot: Photo.JPG gives jpg and
        /// archive.tar.gz gives gz. A name without a dot gives an empty string, a name ending in a
        /// dot also gives an empty string, and .bashrc gives bashrc.
        /// </summary>
        private string ExtractFilenameForContentType(ContentTypeProperty contentType, string input)
        {
            if (null == input || StaticHelper.IsContentTypeFunctionalObjectOrFolder(contentType))
            {
                return string.Empty;
            }

            var parts = input.ToLower().Split('.');

            if (parts.Length <= 1)
            {
                return string.Empty;
            }

            return parts.Last();
        }

        public DeviceTypeProperty GetType(IPortableDeviceValues values)
        {
            DeviceTypeProperty deviceTypeProperty = new DeviceTypeProperty();
            // A missing device type reads as 0 and maps to Unknown unless the table has an entry
            // for 0.
            deviceTypeProperty.Value = GetLongPropertyValueOrDefault(values, deviceTypeProperty, 0L);
            deviceTypeProperty.Type = MapWpdDeviceTypeDefinitionsToDeviceTypeOrUnknown(deviceTypeProperty.Value);
            return deviceTypeProperty;
        }

        private DeviceType MapWpdDeviceTypeDefinitionsToDeviceTypeOrUnknown(long value)
        {
            // Values not in the table become DeviceType.Unknown.
            if (DeviceTypeProperty.PopertyValueDeviceTypeMap.ContainsKey(value))
            {
                return DeviceTypeProperty.PopertyValueDeviceTypeMap[value];
            }

            return DeviceType.Unknown;
        }

        public SizeProperty GetSize(IPortableDeviceValues values)
        {
            SizeProperty firmwareVersion = new SizeProperty();
            // A missing size reads as 0, so 0 covers both an empty object and a size that could
            // not be read.
            firmwareVersion.Value = GetLongPropertyValueOrDefault(values, firmwareVersion, 0L);
            return firmwareVersion;
        }

        public FirmwareVersionProperty GetFirmwareVersion(IPortableDeviceValues values)
        {
            FirmwareVersionProperty firmwareVersion = new FirmwareVersionProperty();
            // Firmware version, friendly name, manufacturer, model and serial number are all read
            // as strings in the same way, with "UNKNOWN" on failure.
            firmwareVersion.Value = GetStringPropertyValueOrDefault(values, firmwareVersion);
            return firmwareVersion;
        }

        public FriendlyNameProperty GetFriendlyNameProperty(IPortableDeviceValues values)
        {
            FriendlyNameProperty friendlyName = new FriendlyNameProperty();
            friendlyName.Value = GetStringPropertyValueOrDefault(values, friendlyName);
            return friendlyName;
        }

        public ManufacturerProperty GetManufacturerProperty(IPortableDeviceValues values)
        {
            ManufacturerProperty manufacturer = new ManufacturerProperty();
            manufacturer.Value = GetStringPropertyValueOrDefault(values, manufacturer);
            return manufacturer;
        }

        public ModelProperty GetModelProperty(IPortableDeviceValues values)
        {
            ModelProperty model = new ModelProperty();
            model.Value = GetStringPropertyValueOrDefault(values, model);
            return model;
        }

        public SerialNumberProperty GetSerialNumberProperty(IPortableDeviceValues values)
        {
            SerialNumberProperty serialNumber = new SerialNumberProperty();
            serialNumber.Value = GetStringPropertyValueOrDefault(values, serialNumber);
            return serialNumber;
        }

        public ModificationTimeProperty GetModificationTimeProperty(IPortableDeviceValues values)
        {
            var modificationTime = new ModificationTimeProperty();
            // A missing time gives "UNKNOWN", which none of the parser's formats accept, so Date
            // falls back to the parser's Unix epoch.
            modificationTime.Value = GetStringPropertyValueOrDefault(values, modificationTime);
            modificationTime.Date = _dateTimeParser.GetDate(modificationTime.Value);
            return modificationTime;
        }
    }
}
