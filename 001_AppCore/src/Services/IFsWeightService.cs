/*
 * Copy weight comes from long-and-bool entries; files are weighed by size, folders with no input.
 */
namespace App.Core.Services
{
    public interface IFsWeightService
    {
        long GetWeightToCopy(IEnumerable<Tuple<long, bool>> fsEntries);

        long GetWeightOfFile(long size);

        long GetWeightOfFolder();
    }
}
