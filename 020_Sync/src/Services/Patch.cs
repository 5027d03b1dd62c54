namespace Sync.Services;

/// <summary>
/// A block of a remote file that differs from the local copy: where it starts, how long it is, and
/// the remote hash of its content (the empty hash marks a block of zeros).
/// </summary>
public class Patch
{
    public ulong Offset { get; set; }
    public ulong Subsize { get; set; }
    public string RemoteChash { get; set; }
}
