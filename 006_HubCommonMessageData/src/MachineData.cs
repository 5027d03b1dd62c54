/*
 * Record struct carrying a machine's Windows version string, compared by value.
 */
namespace Hub.Common.MessageData
{
    public record struct MachineData(string WindowsVersion);
}
