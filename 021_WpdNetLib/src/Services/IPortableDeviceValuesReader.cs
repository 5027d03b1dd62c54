/*
 * Reads one value from a COM values set as a string, Guid or long. The key comes from the given
 * wrapper's FormatId and PositionId.
 */
using System;
using PortableDeviceApiLib;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Services
{
    public interface IPortableDeviceValuesReader
    {
        string GetStringPropertyValue(IPortableDeviceValues properties, IBaseWpdProperty propertyWrapper);

        Guid GetGuidPropertyValue(IPortableDeviceValues properties, IBaseWpdProperty propertyWrapper);

        long GetLongPropertyValue(IPortableDeviceValues properties, IBaseWpdProperty propertyWrapper);
    }
}
