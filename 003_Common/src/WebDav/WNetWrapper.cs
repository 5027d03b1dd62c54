using Common.Extensions;
using Common.Services;
using Common.WebDav.WNetAliasSanitizer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;

namespace Common.WebDav
{
    /// <summary>
    /// Maps, lists and removes WebDAV network drives through the Windows Mpr.dll network API.
    /// </summary>
    public class WNetWrapper : IWNetWrapper
    {
        private readonly IApiConfiguration _apiConfiguration;
        private readonly IWNetAliasSanitizer _wNetAliasSanitizer;
        /// <summary>
        /// Makes the mapping persist in the user profile, so it is kept across sign-ins.
        /// </summary>
        private const int ConnectUpdateProfile = 1; // CONNECT_UPDATE_PROFILE

        [DllImport("Mpr.dll", EntryPoint = "WNetOpenEnum")]
        private static extern WNetError NativeWNetOpenEnum(
            ResourceScope dwScope,   // Context of the operation (global, context-sensitive, or remembered).
            ResourceType dwType,     // Desired resource type.
            ResourceUsage dwUsage,   // Requested resource usage.
            NetResource p,           // Pointer to a structure that indicates which container's list of available resources is to be enumerated.
            out IntPtr lphEnum       // Handle to the enumeration to be used in subsequent calls.
        );

        [DllImport("Mpr.dll", EntryPoint = "WNetCloseEnum")]
        private static extern WNetError NativeWNetCloseEnum(
            IntPtr hEnum    // A handle to the enumeration to be closed.
        );

        [DllImport("Mpr.dll", EntryPoint = "WNetEnumResource")]
        private static extern WNetError NativeWNetEnumResource(
            IntPtr hEnum,           // Handle to an enumeration obtained by using the WNetOpenEnum function.
            ref uint lpcCount,      // Pointer to a value that specifies the number of entries requested.
            IntPtr buffer,          // Pointer to a buffer in which the data describing the enumerated network resources is returned.
            ref uint lpBufferSize   // Pointer to the size, in bytes, of the buffer.
        );

        [DllImport("mpr.dll", EntryPoint = "WNetCancelConnection2")]
        private static extern WNetError NativeWNetCancelConnection2(
            String lpName,  // Points to a constant null-terminated string that specifies the name of either the redirected local device or the remote network resource to disconnect from.
            Int32 dwFlags,  // Specifies connection type. The flag must be set to CONNECT_UPDATE_PROFILE if the user's profile is to be updated with the connection.
            Boolean fForce  // Specifies whether the disconnection should occur if there are open files or jobs on the connection.
                            // If this parameter is FALSE, the function fails if there are open files or jobs.
                            // If this parameter is TRUE, the function should always succeed, even if there are open files; however, this may result in severe application errors depending on the network type.
        );

        [DllImport("mpr.dll", EntryPoint = "WNetAddConnection2")]
        private static extern WNetError NativeWNetAddConnection2(
                NetResource netResource,    // Pointer to a structure that contains the details of the proposed connection.
                String password,            // Points to a constant null-terminated string that specifies a password to be used in making the network connection.
                String username,            // Points to a constant null-terminated string that specifies the user name for making the connection.
                UInt32 flags                // Specifies connection options.
        );

        [DllImport("mpr.dll", EntryPoint = "WNetGetLastError")]
        private static extern int NativeWNetGetLastError(
            ref int lpError,
            StringBuilder lpErrorBuf,
            int nErrorBufSize,
            StringBuilder lpNameBuf,
            int nNameBufSize
        );
        private static WNetError WNetOpenEnum(ResourceScope dwScope, ResourceType dwType, ResourceUsage dwUsage, NetResource p, out IntPtr lphEnum) => OperatingSystem.IsWindows() ? NativeWNetOpenEnum(dwScope, dwType, dwUsage, p, out lphEnum) : (WNetError)WindowsHost.Mpr.WNetOpenEnum((int)dwScope, (int)dwType, (int)dwUsage, out lphEnum);
        private static WNetError WNetCloseEnum(IntPtr hEnum) => OperatingSystem.IsWindows() ? NativeWNetCloseEnum(hEnum) : (WNetError)WindowsHost.Mpr.WNetCloseEnum(hEnum);
        private static WNetError WNetEnumResource(IntPtr hEnum, ref uint lpcCount, IntPtr buffer, ref uint lpBufferSize) => OperatingSystem.IsWindows() ? NativeWNetEnumResource(hEnum, ref lpcCount, buffer, ref lpBufferSize) : (WNetError)WindowsHost.Mpr.WNetEnumResource(hEnum, ref lpcCount, buffer, ref lpBufferSize);
        private static WNetError WNetCancelConnection2(String lpName, Int32 dwFlags, Boolean fForce) => OperatingSystem.IsWindows() ? NativeWNetCancelConnection2(lpName, dwFlags, fForce) : (WNetError)WindowsHost.Mpr.WNetCancelConnection2(lpName, dwFlags, fForce);
        private static WNetError WNetAddConnection2(NetResource netResource, String password, String username, UInt32 flags) => OperatingSystem.IsWindows() ? NativeWNetAddConnection2(netResource, password, username, flags) : (WNetError)WindowsHost.Mpr.WNetAddConnection2(netResource.lpLocalName, netResource.lpRemoteName, password, username, flags);
        private static int WNetGetLastError(ref int lpError, StringBuilder lpErrorBuf, int nErrorBufSize, StringBuilder lpNameBuf, int nNameBufSize) => OperatingSystem.IsWindows() ? NativeWNetGetLastError(ref lpError, lpErrorBuf, nErrorBufSize, lpNameBuf, nNameBufSize) : WindowsHost.Mpr.WNetGetLastError(ref lpError, lpErrorBuf, nErrorBufSize, lpNameBuf, nNameBufSize);

        // A structure containing information about a network resource.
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

        // These enumerated values are used by the NETRESOURCE function to indicate a network resource scope.
        private enum ResourceScope : int
        {
            Connected = 1,      // Enumerate only currently connected resources.
            Globalnet = 2,      // Enumerate all resources on the network.
            Remembered = 3,     // Enumerate only remembered (persistent) connections.
            Recent = 4,         // Enumerate only recent connections. An application can use the WNetGetResourceInformation function to add a recent network connection.
            Context = 5         // Enumerate only resources in the network context of the caller.
        }
        private enum ResourceDisplayType : int
        {
            Generic = 0,
            Domain = 1,
            Server = 2,
            Share = 3,
            File = 4,
            Group = 5,
            Network = 6,
            Root = 7,
            Shareadmin = 8,
            Directory = 9,
            Tree = 10,
            Ndscontainer = 10
        }

        [Flags]
        private enum ResourceUsage : int
        {
            Connectable = 0x00000001,
            Container = 0x00000002,
            Nolocaldevice = 0x00000004,
            Sibling = 0x00000008,
            Attached = 0x00000010,
            All = (Connectable | Container | Attached)
        }

        private enum ResourceType : int
        {
            Any = 0,
            Disk = 0x00000001,
            Print = 0x00000002,
            Reserved = 0x00000008
        }

        public WNetWrapper(IApiConfiguration apiConfiguration, IWNetAliasSanitizer wNetAliasSanitizer)
        {
            _apiConfiguration = apiConfiguration;
            _wNetAliasSanitizer = wNetAliasSanitizer;
        }

        /// <summary>
        /// Maps driveLetter to this user's WebDAV share; failures come back in the result rather
        /// than being thrown.
        /// </summary>
        public NetDriveCreationResult CreateNewNetDrive(char driveLetter, string userName, SecureString password)
        {
            var result = new NetDriveCreationResult();
            var netResource = new NetResource
            {
                dwScope = ResourceScope.Globalnet,
                dwDisplayType = ResourceDisplayType.Share,
                dwType = ResourceType.Disk,
                lpRemoteName = GetRemoteName(userName),
                lpLocalName = driveLetter + ":"
            };

            // The password is turned into a plain string only for this call.
            result.ReturnCode = WNetAddConnection2(netResource, password.ToPlain(), userName, ConnectUpdateProfile);

            if (result.ReturnCode != WNetError.NoError)
            {
                // The native error details are extended with the drive letter and user name to
                // make the failure traceable.
                IDictionary errorData = GetErrorInformation(result.ReturnCode);
                errorData.Add("DriveLetter", driveLetter.ToString());
                errorData.Add("UserName", userName);

                result.Exception = new WNetException("Failed to create net drive", result.ReturnCode, errorData);
            }

            return result;
        }

        public List<WebDavConnection> GetExistingNetDrives()
        {
            List<NetResource> netResources = EnumerateNetResources();

            return GetFenbeNixWebDavConnections(netResources).ToList();
        }

        /// <summary>
        /// Yields only remembered connections that point at the configured WebDAV host.
        /// </summary>
        private IEnumerable<WebDavConnection> GetFenbeNixWebDavConnections(List<NetResource> netResources)
        {
            foreach (var netResource in netResources)
            {
                if (IsFenbeNixConnection(netResource))
                {
                    yield return new WebDavConnection
                    {
                        Alias = netResource.lpRemoteName.Split('.')[0].Replace("https://", string.Empty),
                        DriveLetter = netResource.lpLocalName.First()
                    };
                }
            }
        }

        private bool IsFenbeNixConnection(NetResource netResource)
        {
            // Both names must be present: a null remote name would fail Contains, and a null local
            // name has no drive letter.
            return netResource.lpRemoteName != null &&
                   netResource.lpRemoteName.Contains(_apiConfiguration.WebDavUrl) &&
                   netResource.lpLocalName != null;
        }

        /// <summary>
        /// Removes every drive mapped to this alias; throws on the first drive that fails to
        /// disconnect.
        /// </summary>
        public void DeleteNetDrive(string alias)
        {
            string sanitizedAlias = _wNetAliasSanitizer.SanitizeAlias(alias);
            // The alias is compared in sanitized form, because the remote name was built from the
            // sanitized alias.
            List<char> driveLettersThatNeedToBeDeleted = GetExistingNetDrives()
                .Where(wdc => wdc.Alias == sanitizedAlias)
                .Select(d => d.DriveLetter)
                .ToList();
            foreach (var driveLetter in driveLettersThatNeedToBeDeleted)
            {
                // Forced, so the drive is disconnected even with open files, and the profile is
                // updated so it does not come back.
                var deletionResult = WNetCancelConnection2(driveLetter + @":", ConnectUpdateProfile, true);
                if (deletionResult != WNetError.NoError)
                {
                    IDictionary exceptionData = GetErrorInformation(deletionResult);
                    exceptionData.Add("DriveLetter", driveLetter.ToString());
                    exceptionData.Add("Alias", alias);

                    throw new WNetException("Failed to delete net drive", deletionResult, exceptionData);
                }
            }

            // Waits for the OS to finish removing the drive before a caller maps a letter again.
            Thread.Sleep(500); // need to wait until OS is finished deleting the drive
        }

        public List<char> GetTakenNetDriveLetters()
        {
            return GetExistingNetDrives().Select(drive => drive.DriveLetter).ToList();
        }

        private static List<NetResource> EnumerateNetResources()
        {
            var netResourcesList = new List<NetResource>();
            EnumerateNetResources(netResourcesList);

            return netResourcesList;
        }

        /// <summary>
        /// Reads remembered disk connections one entry at a time into a single 16 KB buffer.
        /// </summary>
        private static void EnumerateNetResources(List<NetResource> result)
        {
            uint bufferSize = 16384;
            var buffer = Marshal.AllocHGlobal((int)bufferSize);
            // Asks for one entry per call, so the buffer holds exactly one NETRESOURCE to copy
            // out.
            uint entriesCount = 1;

            var enumResult = WNetOpenEnum(ResourceScope.Remembered, ResourceType.Disk, ResourceUsage.All, null, out var resultHandle);
            if (enumResult != WNetError.NoError)
            {
                throw new WNetException("Failed to enumerate net resources", enumResult, GetErrorInformation(enumResult));
            }

            do
            {
                enumResult = WNetEnumResource(resultHandle, ref entriesCount, buffer, ref bufferSize);
                if (enumResult == WNetError.NoError)
                {
                    var netResource = new NetResource();
                    // The strings are copied out here, before the next call reuses the buffer.
                    Marshal.PtrToStructure(buffer, netResource);
                    result.Add(netResource);
                }
                else if (enumResult != WNetError.NoMoreItems)
                {
                    throw new WNetException("Failed to enumerate net resources", enumResult, GetErrorInformation(enumResult));
                }
            }
            while (enumResult != WNetError.NoMoreItems);

            WNetCloseEnum(resultHandle);
            Marshal.FreeHGlobal(buffer);
        }

        private string GetRemoteName(string alias)
        {
            string sanitizedAlias = _wNetAliasSanitizer.SanitizeAlias(alias);
            return "https://" + sanitizedAlias + "." + _apiConfiguration.WebDavUrl;
        }

        /// <summary>
        /// Gathers the error code and the provider's last error text for attaching to an exception.
        /// </summary>
        private static IDictionary GetErrorInformation(WNetError wNetError)
        {
            var errorData = new Dictionary<string, object>
            {
                {"ErrorCode", wNetError + $" (ErrorCode {(int)wNetError})"}
            };

            // last error information
            var lpNameBuf = new StringBuilder(500);
            var lpErrorBuf = new StringBuilder(500);
            int lpError = 0;
            WNetGetLastError(ref lpError, lpErrorBuf, lpErrorBuf.Capacity, lpNameBuf, lpNameBuf.Capacity);
            // Provider details are added only when the provider reports a nonzero error.
            if (lpError != 0)
            {
                errorData.Add("WNetLastErrorNumber", lpError);
                errorData.Add("WNetLastErrorMessage", lpErrorBuf);
            }

            return errorData;
        }
    }
}
