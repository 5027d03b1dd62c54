/*
 * Lists the remembered disk network connections through the Windows WNet functions in Mpr.dll and
 * keeps those that point at the WebDAV URL. GetExistingNetDrives enumerates all remembered disk
 * resources into a list, filters them, and maps each match to a WebDavConnection holding an alias
 * and a drive letter. Enumeration opens a handle and then fetches one entry per call into a reused
 * 16384-byte unmanaged buffer. Each entry is copied into a managed NetResource until the API
 * reports no more items. Any other error code becomes a WNetException carrying details from
 * WNetGetLastError.
 */
using Common.WebDav;
using System.Collections;
using System.Runtime.InteropServices;

namespace App.Core.Migrations.AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep
{
    public class WNetWrapperCopy : IWNetWrapperCopy
    {
        /// <summary>
        /// Passed as the enumeration scope; only Remembered is used here.
        /// </summary>
        private enum ResourceScope
        {
            Connected = 1,
            Globalnet = 2,
            Remembered = 3,
            Recent = 4,
            Context = 5,
        }

        private enum ResourceDisplayType
        {
            Generic = 0x0,
            Domain = 0x1,
            Server = 0x2,
            Share = 0x3,
            File = 0x4,
            Group = 0x5,
            Network = 0x6,
            Root = 0x7,
            Shareadmin = 0x8,
            Directory = 0x9,
            Tree = 0xa,
            /// <summary>
            /// Tree and Ndscontainer share the value 0xa.
            /// </summary>
            Ndscontainer = 0xa,
        }

        private enum ResourceType
        {
            Any = 0,
            Disk = 1,
            Print = 2,
            Reserved = 8,
        }

        /// <summary>
        /// All is the combination Connectable | Container | Attached: 0x1 | 0x2 | 0x10 = 0x13.
        /// </summary>
        [Flags]
        private enum ResourceUsage
        {
            Connectable = 0x1,
            Container = 0x2,
            Nolocaldevice = 0x4,
            Sibling = 0x8,
            Attached = 0x10,
            All = 0x13,
        }

        /// <summary>
        /// Sequential layout makes the fields follow the native structure's order, which lets
        /// PtrToStructure fill them. It is a class, so the copy overload taking an object works and
        /// null can be passed to WNetOpenEnum.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NetResource
        {
            public ResourceScope dwScope;
            public ResourceType dwType;
            public ResourceDisplayType dwDisplayType;
            public ResourceUsage dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        private readonly string _webDavUrl;

        public WNetWrapperCopy(string webDavUrl)
        {
            _webDavUrl = webDavUrl;
        }

        /// <summary>
        /// With no CharSet set, DllImport marshals strings as ANSI and binds to the ANSI entry
        /// points.
        /// </summary>
        [DllImport("Mpr.dll")]
        private static extern WNetError WNetOpenEnum(ResourceScope dwScope, ResourceType dwType, ResourceUsage dwUsage, NetResource p, out nint lphEnum);

        [DllImport("Mpr.dll")]
        private static extern WNetError WNetCloseEnum(nint hEnum);

        [DllImport("Mpr.dll")]
        private static extern WNetError WNetEnumResource(nint hEnum, ref uint lpcCount, nint buffer, ref uint lpBufferSize);

        [DllImport("mpr.dll")]
        private static extern int WNetGetLastError(ref int lpError, System.Text.StringBuilder lpErrorBuf, int nErrorBufSize, System.Text.StringBuilder lpNameBuf, int nNameBufSize);

        public List<WebDavConnection> GetExistingNetDrives()
        {
            var netResources = EnumerateNetResources();
            // ToList runs the lazy filter once and returns a concrete list.
            return GetFenbeNixWebDavConnections(netResources).ToList();
        }

        private IEnumerable<WebDavConnection> GetFenbeNixWebDavConnections(List<NetResource> netResources)
        {
            foreach (var res in netResources)
            {
                if (IsFenbeNixConnection(res))
                {
                    yield return new()
                    {
                        Alias = res.lpRemoteName.Split('.')[0].Replace("https://", string.Empty),
                        DriveLetter = res.lpLocalName.First()
                    };
                }
            }
        }

        private bool IsFenbeNixConnection(NetResource netResource)
        {
            // The null checks guard the Split and First calls in the mapping above.
            return netResource.lpRemoteName is not null && netResource.lpRemoteName.Contains(_webDavUrl) && netResource.lpLocalName is not null;
        }

        private static List<NetResource> EnumerateNetResources()
        {
            var result = new List<NetResource>();
            EnumerateNetResources(result);

            return result;
        }

        private static void EnumerateNetResources(List<NetResource> result)
        {
            // The size is passed by reference and may be updated by the call. One entry is
            // requested per call, so each successful read sits at the start of the buffer.
            var dwNetResourceSize = 16384u;
            var netResource = Marshal.AllocHGlobal((int)dwNetResourceSize);
            var dwNetEntries = 1u;

            // A null resource argument passes no container, so the whole remembered scope is
            // enumerated.
            var res = WNetOpenEnum(ResourceScope.Remembered, ResourceType.Disk, ResourceUsage.All, null, out var resultHandle);

            if (res != WNetError.NoError) 
                throw new WNetException("Failed to enumerate net resources", res, GetErrorInformation(res));

            do
            {
                res = WNetEnumResource(resultHandle, ref dwNetEntries, netResource, ref dwNetResourceSize);

                if (res == WNetError.NoError)
                {
                    var res1 = new NetResource();
                    // The entry is copied out, with its strings, into a new object because the
                    // same buffer is overwritten on the next call.
                    Marshal.PtrToStructure(netResource, res1);
                    result.Add(res1);
                }
                else if (res != WNetError.NoMoreItems)
                {
                    throw new WNetException("Failed to enumerate net resources", res, GetErrorInformation(res));
                }
            }
            while (res != WNetError.NoMoreItems);

            // The handle is closed and the buffer freed only after the last read, since both are
            // used on every iteration.
            WNetCloseEnum(resultHandle);

            Marshal.FreeHGlobal(netResource);
        }

        private static IDictionary GetErrorInformation(WNetError wNetError)
        {
            // The ErrorCode entry reads as "<name> (ErrorCode <number>)", giving the enum name and
            // its numeric value.
            var errorInformation = new Dictionary<string, object>
            {
                { "ErrorCode", $"{wNetError} (ErrorCode {(int)wNetError})" }
            };

            var lpErrorBuf = new System.Text.StringBuilder(500);
            var lpNameBuf = new System.Text.StringBuilder(500);
            var lpError = 0;
            // This fetches the provider-specific last error into 500-character buffers. The
            // entries are added only when a nonzero error number comes back.
            WNetGetLastError(ref lpError, lpErrorBuf, lpErrorBuf.Capacity, lpNameBuf, lpNameBuf.Capacity);

            if (lpError != 0)
            {
                errorInformation.Add("WNetLastErrorNumber", lpError);
                errorInformation.Add("WNetLastErrorMessage", lpErrorBuf);
            }

            return errorInformation;
        }
    }
}
