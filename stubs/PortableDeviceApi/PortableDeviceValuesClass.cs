// Stands in for PortableDeviceTypesLib.PortableDeviceValuesClass of the Windows Portable Devices COM
// interop: a set of property values by key. Getters convert as WPD does (a date read as text comes
// in the device form "yyyy/MM/dd:HH:mm:ss.fff"); a missing key or another type throws a COMException.
using System.Globalization;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;

namespace PortableDeviceTypesLib
{
    public class PortableDeviceValuesClass : IPortableDeviceValues
    {
        internal const int NotFound = unchecked((int)0x80070490), TypeMismatch = unchecked((int)0x80020005);
        internal readonly Dictionary<(Guid, uint), object> Values = new Dictionary<(Guid, uint), object>();

        public void GetStringValue(ref _tagpropertykey key, out string pValue)
        {
            var value = Get(key);
            pValue = value is DateTime date ? date.ToString("yyyy/MM/dd:HH:mm:ss.fff", CultureInfo.InvariantCulture)
                : value as string ?? throw new COMException("The value is not text.", TypeMismatch);
        }

        public void GetGuidValue(ref _tagpropertykey key, out Guid pValue) =>
            pValue = Get(key) as Guid? ?? throw new COMException("The value is not a GUID.", TypeMismatch);

        public void GetSignedLargeIntegerValue(ref _tagpropertykey key, out long pValue) =>
            pValue = Get(key) as long? ?? throw new COMException("The value is not an integer.", TypeMismatch);

        private object Get(_tagpropertykey key) =>
            Values.TryGetValue((key.fmtid, key.pid), out var value) ? value : throw new COMException("No value for this key.", NotFound);
    }
}
