// Stands in for the interfaces and the property key of the Windows Portable Devices COM interop
// (PortableDeviceApiLib), with only the members 021_WpdNetLib calls. StandInDevices.cs implements
// them over folders on disk.
namespace PortableDeviceApiLib
{
    public struct _tagpropertykey
    {
        public Guid fmtid;
        public uint pid;
    }

    public interface IPortableDeviceValues
    {
        void GetStringValue(ref _tagpropertykey key, out string pValue);
        void GetGuidValue(ref _tagpropertykey key, out Guid pValue);
        void GetSignedLargeIntegerValue(ref _tagpropertykey key, out long pValue);
    }

    public interface IPortableDeviceKeyCollection
    {
    }

    public interface IPortableDeviceProperties
    {
        void GetSupportedProperties(string pszObjectID, out IPortableDeviceKeyCollection ppKeys);
        void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues);
    }

    public interface IEnumPortableDeviceObjectIDs
    {
        void Next(uint cObjects, out string pObjIDs, ref uint pcFetched);
    }

    /// <summary>The WPD stream; the object behind it is also a System.Runtime.InteropServices.ComTypes.IStream.</summary>
    public interface IStream
    {
    }

    public interface IPortableDeviceResources
    {
        void GetStream(string pszObjectID, ref _tagpropertykey key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream);
    }

    public interface IPortableDeviceContent
    {
        void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppenum);
        void Properties(out IPortableDeviceProperties ppProperties);
        void Transfer(out IPortableDeviceResources ppResources);
    }
}
