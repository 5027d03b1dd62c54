/*
 * Refreshes space information for all users asynchronously. It reports available, total, used and
 * snapshot space, formats the used size as text (a percentage by default), and raises an event
 * when the zone info update status changes.
 */
using System;
using System.Threading.Tasks;

namespace App.Core.Services;

public interface IUserSpaceService
{
    Task<bool> UpdateAllUsersSpaceInformation();

    long GetAvailableSpace();

    long GetTotalSpace();

    string GetUsedVolumeSizeAsString(string volumeSizeResourceText, bool showAsPercent = true);

    bool HasValidTotalSpace();

    bool HasValidAvailableSpace();

    int GetRoundedUsedSpacePercentage();

    event EventHandler<ZoneInfoUpdateEventArgs> ZoneInfoUpdateStatusChanged;

    long GetSpaceUsedBySnapshots();
}
