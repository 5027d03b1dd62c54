// Stands in for mpr's network drive connections (WNetAddConnection2, WNetCancelConnection2,
// WNetOpenEnum/WNetEnumResource/WNetCloseEnum, WNetGetLastError): the table of local device names
// ("X:") to remote names, kept in netdrives.json of the host's data folder. Return values are the
// Win32 error codes mpr returns.
using System.Runtime.InteropServices;
using System.Text;

namespace WindowsHost;

public static class Mpr
{
    private const string FileName = "netdrives.json";
    private const int NoError = 0, BadNetName = 67, AlreadyAssigned = 85, InvalidParameter = 87, MoreData = 234,
        NoMoreItems = 259, BadDevice = 1200, NotConnected = 2250;
    private const int ResourceScopeConnected = 1, ResourceScopeRemembered = 3, ResourceTypeDisk = 1, ResourceDisplayTypeShare = 3, ResourceUsageConnectable = 1;
    private const uint ConnectUpdateProfile = 1;

    public class Connection
    {
        public string LocalName { get; set; } = "";
        public string RemoteName { get; set; } = "";
        public string UserName { get; set; }
        public bool Remembered { get; set; }
    }

    // NETRESOURCE as mpr writes it into the caller's buffer; its strings follow the entries.
    [StructLayout(LayoutKind.Sequential)]
    private struct NetResource
    {
        public int Scope, Type, DisplayType, Usage;
        public IntPtr LocalName, RemoteName, Comment, Provider;
    }

    /// <summary>Connects the drive letter ("X:") to the remote name; refuses a letter in use.</summary>
    public static int WNetAddConnection2(string localName, string remoteName, string password, string userName, uint flags)
    {
        if (string.IsNullOrEmpty(remoteName))
        {
            return BadNetName;
        }
        if (localName == null || localName.Length != 2 || !char.IsAsciiLetter(localName[0]) || localName[1] != ':')
        {
            return BadDevice;
        }
        return HostData.Locked(() =>
        {
            var connections = HostData.Read(FileName, new List<Connection>());
            if (connections.Any(c => string.Equals(c.LocalName, localName, StringComparison.OrdinalIgnoreCase)))
            {
                return AlreadyAssigned;
            }
            connections.Add(new Connection { LocalName = localName.ToUpperInvariant(), RemoteName = remoteName, UserName = userName, Remembered = (flags & ConnectUpdateProfile) != 0 });
            HostData.Write(FileName, connections);
            return NoError;
        });
    }

    /// <summary>Disconnects the drive letter ("X:") or every drive of the remote name.</summary>
    public static int WNetCancelConnection2(string name, int flags, bool force) =>
        HostData.Locked(() =>
        {
            var connections = HostData.Read(FileName, new List<Connection>());
            if (connections.RemoveAll(c => string.Equals(c.LocalName, name, StringComparison.OrdinalIgnoreCase)
                                           || string.Equals(c.RemoteName, name, StringComparison.OrdinalIgnoreCase)) == 0)
            {
                return NotConnected;
            }
            HostData.Write(FileName, connections);
            return NoError;
        });

    /// <summary>
    /// Starts listing the disk connections: the remembered ones for scope RESOURCE_REMEMBERED,
    /// else all of them.
    /// </summary>
    public static int WNetOpenEnum(int scope, int type, int usage, out IntPtr handle)
    {
        var connections = HostData.Locked(() => HostData.Read(FileName, new List<Connection>()))
            .Where(c => scope != ResourceScopeRemembered || c.Remembered)
            .Where(c => type == 0 || type == ResourceTypeDisk);
        handle = GCHandle.ToIntPtr(GCHandle.Alloc(new Queue<Connection>(connections)));
        return NoError;
    }

    /// <summary>
    /// Writes up to count entries into the buffer (count set to the number written);
    /// ERROR_NO_MORE_ITEMS once all were read, ERROR_MORE_DATA with the size needed when not even one fits.
    /// </summary>
    public static int WNetEnumResource(IntPtr handle, ref uint count, IntPtr buffer, ref uint bufferSize)
    {
        if (GCHandle.FromIntPtr(handle).Target is not Queue<Connection> queue)
        {
            return InvalidParameter;
        }
        if (queue.Count == 0)
        {
            return NoMoreItems;
        }
        var entrySize = Marshal.SizeOf<NetResource>();
        var stringsStart = (int)bufferSize;
        var written = 0;
        while (written < count && queue.Count > 0)
        {
            var local = Encoding.UTF8.GetBytes(queue.Peek().LocalName + "\0");
            var remote = Encoding.UTF8.GetBytes(queue.Peek().RemoteName + "\0");
            var needed = (written + 1) * entrySize + (int)bufferSize - stringsStart + local.Length + remote.Length;
            if (needed > bufferSize)
            {
                if (written == 0)
                {
                    bufferSize = (uint)needed;
                    return MoreData;
                }
                break;
            }
            stringsStart -= local.Length + remote.Length;
            Marshal.Copy(local, 0, buffer + stringsStart, local.Length);
            Marshal.Copy(remote, 0, buffer + stringsStart + local.Length, remote.Length);
            Marshal.StructureToPtr(new NetResource
            {
                Scope = queue.Peek().Remembered ? ResourceScopeRemembered : ResourceScopeConnected, Type = ResourceTypeDisk, DisplayType = ResourceDisplayTypeShare, Usage = ResourceUsageConnectable,
                LocalName = buffer + stringsStart, RemoteName = buffer + stringsStart + local.Length,
            }, buffer + written * entrySize, false);
            queue.Dequeue();
            written++;
        }
        count = (uint)written;
        return NoError;
    }

    public static int WNetCloseEnum(IntPtr handle)
    {
        GCHandle.FromIntPtr(handle).Free();
        return NoError;
    }

    /// <summary>The stand-in has no network provider, so there is no extended error to report.</summary>
    public static int WNetGetLastError(ref int error, StringBuilder errorBuf, int errorBufSize, StringBuilder nameBuf, int nameBufSize)
    {
        error = 0;
        errorBuf.Clear();
        nameBuf.Clear();
        return NoError;
    }
}
