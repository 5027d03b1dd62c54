// Stands in for the Windows Portable Devices COM classes (PortableDeviceApiLib.PortableDeviceManagerClass,
// PortableDeviceClass and the content, properties, resources, enumeration and stream objects they hand
// out). The devices are folders: each sub-folder of the folder that the environment variable
// PORTABLE_DEVICES_DIR names is one connected device, its id being the sub-folder's full path. Under
// the device ("DEVICE"), a top-level folder is a storage (functional object), deeper folders are
// folders and files are content objects, typed by their extension. Object ids are paths relative to
// the device folder; names, sizes and dates are read from the files, content from their bytes.
using System.Runtime.InteropServices;
using PortableDeviceTypesLib;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace PortableDeviceApiLib
{
    internal static class StandInDevices
    {
        public const string Variable = "PORTABLE_DEVICES_DIR";
        internal const int NotConnected = unchecked((int)0x8007048F), InvalidArgument = unchecked((int)0x80070057);

        public static string[] List()
        {
            var root = Environment.GetEnvironmentVariable(Variable);
            return string.IsNullOrEmpty(root) || !Directory.Exists(root) ? Array.Empty<string>()
                : Directory.GetDirectories(Path.GetFullPath(root)).OrderBy(d => d, StringComparer.Ordinal).ToArray();
        }
    }

    public class PortableDeviceManagerClass
    {
        private string[] _devices = StandInDevices.List();

        public void RefreshDeviceList() => _devices = StandInDevices.List();

        /// <summary>With a null array only the count is set; otherwise up to the count ids are written and the count becomes their number.</summary>
        public void GetDevices(string[] pPnPDeviceIDs, ref uint pcPnPDeviceIDs)
        {
            if (pPnPDeviceIDs == null)
            {
                pcPnPDeviceIDs = (uint)_devices.Length;
                return;
            }

            var count = Math.Min(Math.Min(pcPnPDeviceIDs, (uint)pPnPDeviceIDs.Length), (uint)_devices.Length);
            Array.Copy(_devices, pPnPDeviceIDs, count);
            pcPnPDeviceIDs = count;
        }
    }

    public class PortableDeviceClass
    {
        private string _folder;

        public void Open(string pszPnPDeviceID, IPortableDeviceValues pClientInfo) =>
            _folder = StandInDevices.List().Contains(pszPnPDeviceID) ? pszPnPDeviceID
                : throw new COMException("The device is not connected.", StandInDevices.NotConnected);

        public void Close() => _folder = null;

        public void Content(out IPortableDeviceContent ppContent) =>
            ppContent = new FolderDeviceContent(_folder ?? throw new COMException("The device is not open.", StandInDevices.NotConnected));
    }

    internal class FolderDeviceContent : IPortableDeviceContent, IPortableDeviceProperties, IPortableDeviceResources
    {
        private static readonly Guid DeviceProperties = new Guid("26d4979a-e643-4626-9e2b-736dc0c92fdc");
        private static readonly Guid ObjectProperties = new Guid("ef6b490d-5cd8-437a-affc-da8b60ee4a3c");
        private static readonly Guid DefaultResource = new Guid("e81e79be-34f0-41bf-b53f-f1a06ae87842");
        private static readonly Guid FunctionalObject = new Guid("99ed0160-17ff-4c44-9d98-1d7a6f941921");
        private static readonly Guid Folder = new Guid("27e2e392-a111-48e0-ab0c-e17705a05f85");
        private static readonly Guid GenericFile = new Guid("0085e0a6-8d34-45d7-bc5c-447e59c73d48");

        private static readonly Dictionary<Guid, string[]> ExtensionsByContentType = new Dictionary<Guid, string[]>
        {
            { new Guid("ef2107d5-a52a-4243-a26b-62d4176d7603"), new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".heic", ".heif", ".tif", ".tiff", ".dng", ".webp" } },
            { new Guid("9261b03c-3d78-4519-85e3-02c5e1f50bb9"), new[] { ".mp4", ".mov", ".avi", ".3gp", ".mkv", ".m4v", ".wmv", ".mts" } },
            { new Guid("4ad2c85e-5e2d-45e5-8864-4f229e3c6cf0"), new[] { ".mp3", ".m4a", ".aac", ".wav", ".wma", ".flac", ".ogg" } },
        };

        private readonly string _folder;

        public FolderDeviceContent(string folder) => _folder = folder;

        public void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppenum)
        {
            var path = PathOf(pszParentObjectID);
            var children = Directory.Exists(path) ? Directory.GetFileSystemEntries(path).OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => Path.GetRelativePath(_folder, p).Replace(Path.DirectorySeparatorChar, '/')) : Enumerable.Empty<string>();
            ppenum = new ObjectIdEnumeration(new Queue<string>(children));
        }

        public void Properties(out IPortableDeviceProperties ppProperties) => ppProperties = this;

        public void Transfer(out IPortableDeviceResources ppResources) => ppResources = this;

        public void GetSupportedProperties(string pszObjectID, out IPortableDeviceKeyCollection ppKeys) =>
            ppKeys = new KeyCollection(ValuesOf(pszObjectID).Values.Keys.ToList());

        /// <summary>A null key collection reads every value of the object.</summary>
        public void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues)
        {
            var values = ValuesOf(pszObjectID);
            if (pKeys is KeyCollection wanted)
            {
                foreach (var key in values.Values.Keys.Except(wanted.Keys).ToList())
                {
                    values.Values.Remove(key);
                }
            }

            ppValues = values;
        }

        public void GetStream(string pszObjectID, ref _tagpropertykey key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream)
        {
            var path = PathOf(pszObjectID);
            if (key.fmtid != DefaultResource || key.pid != 0 || !File.Exists(path))
            {
                throw new COMException("The object has no such resource.", StandInDevices.InvalidArgument);
            }

            // The optimal buffer size is a fixed 262144 bytes (256 KiB) here, whereas WPD reports
            // a size that depends on the device and its driver.
            pdwOptimalBufferSize = 262144;
            // The file is always opened for reading, whatever dwMode asks, whereas WPD honours the
            // requested access mode and can hand out a stream for writing a resource.
            ppStream = new ObjectStream(File.OpenRead(path));
        }

        private string PathOf(string objectId)
        {
            var path = objectId == "DEVICE" ? _folder : Path.Combine(_folder, objectId);
            return File.Exists(path) || Directory.Exists(path) ? path
                : throw new COMException("No object " + objectId + " on the device.", PortableDeviceValuesClass.NotFound);
        }

        private PortableDeviceValuesClass ValuesOf(string objectId)
        {
            var path = PathOf(objectId);
            var values = new PortableDeviceValuesClass();
            var name = Path.GetFileName(path);
            if (objectId == "DEVICE")
            {
                values.Values[(DeviceProperties, 12)] = name;
                values.Values[(ObjectProperties, 7)] = FunctionalObject;
                values.Values[(ObjectProperties, 4)] = name;
                return values;
            }

            var isFolder = Directory.Exists(path);
            values.Values[(ObjectProperties, 7)] = !isFolder ? ContentTypeOf(name) : objectId.Contains('/') ? Folder : FunctionalObject;
            // As on MTP devices, the name of a file lacks its extension; the original file name holds it.
            values.Values[(ObjectProperties, 4)] = isFolder ? name : Path.GetFileNameWithoutExtension(name);
            values.Values[(ObjectProperties, 12)] = name;
            values.Values[(ObjectProperties, 19)] = File.GetLastWriteTime(path);
            if (!isFolder)
            {
                values.Values[(ObjectProperties, 11)] = new FileInfo(path).Length;
            }

            return values;
        }

        private static Guid ContentTypeOf(string fileName)
        {
            var extension = Path.GetExtension(fileName).ToLowerInvariant();
            return ExtensionsByContentType.FirstOrDefault(t => t.Value.Contains(extension)).Key is var type && type != Guid.Empty ? type : GenericFile;
        }
    }

    internal class KeyCollection : IPortableDeviceKeyCollection
    {
        public KeyCollection(List<(Guid, uint)> keys) => Keys = keys;

        public List<(Guid, uint)> Keys { get; }
    }

    internal class ObjectIdEnumeration : IEnumPortableDeviceObjectIDs
    {
        private readonly Queue<string> _ids;

        public ObjectIdEnumeration(Queue<string> ids) => _ids = ids;

        /// <summary>Hands out one id per call; at the end the fetched count is 0 and the id null.</summary>
        public void Next(uint cObjects, out string pObjIDs, ref uint pcFetched)
        {
            pObjIDs = cObjects > 0 && _ids.TryDequeue(out var id) ? id : null;
            pcFetched = pObjIDs == null ? 0u : 1u;
        }
    }

    /// <summary>Reads an object's file; the file is closed once its end has been read.</summary>
    internal class ObjectStream : IStream, ComTypes.IStream
    {
        private Stream _file;

        public ObjectStream(Stream file) => _file = file;

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            var read = _file.Read(pv, 0, cb);
            if (read == 0)
            {
                _file.Dispose();
                _file = Stream.Null;
            }

            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, read);
            }
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten) => throw new NotSupportedException();
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) => throw new NotSupportedException();
        public void SetSize(long libNewSize) => throw new NotSupportedException();
        public void CopyTo(ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) => throw new NotSupportedException();
        public void Commit(int grfCommitFlags) => throw new NotSupportedException();
        public void Revert() => throw new NotSupportedException();
        public void LockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();
        public void UnlockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();
        public void Stat(out ComTypes.STATSTG pstatstg, int grfStatFlag) => throw new NotSupportedException();
        public void Clone(out ComTypes.IStream ppstm) => throw new NotSupportedException();
    }
}
