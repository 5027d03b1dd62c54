/*
 * Keeps the current user's storage figures (available, total and used by snapshots) from a
 * zone-info API request and formats them for display. UpdateAllUsersSpaceInformation lets only one
 * update run at a time, checks that a user is logged in, then calls UpdateZoneInfo. UpdateZoneInfo
 * raises ZoneInfoUpdateStatusChanged before and after the request and leaves choosing the figures
 * to the subclass's SetTotalSpaceAndAvailableSpace. A value of -1 in a figure means unknown.
 * FenbeNixUserSpaceService picks the user's zone and walks up its parents to find a quota.
 */
using Common.Converters;
using Common.Logging;
using Common.UserManagement;
using Core.API;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace App.Core.Services
{
    public abstract class BaseUserSpaceService : IUserSpaceService
    {
        private readonly ILogger _log;
        private readonly IApiService _apiService;
        private readonly IByteConverter _byteConverter;

        protected readonly IUserCache UserCache;

        /// <summary>
        /// -1 marks a figure that was never fetched or was cleared by a failed update;
        /// HasValidTotalSpace and HasValidAvailableSpace test for it.
        /// </summary>
        protected long AvailableSpace = -1;
        protected long UsedBySnapshotsSpace = -1;
        protected long TotalSpace = -1;

        /// <summary>
        /// Checked and set under _updateZoneInfoLock, so a second caller gets false at once instead
        /// of waiting; it is cleared in the finally block without the lock.
        /// </summary>
        private bool _updateZoneInfoInProgress = false;
        private readonly object _updateZoneInfoLock = new ();

        protected BaseUserSpaceService(ILogger logger, IUserCache userCache, IApiService apiService, IByteConverter byteConverter)
        {
            _log = logger;
            UserCache = userCache;
            _apiService = apiService;
            _byteConverter = byteConverter;
        }

        public async Task<bool> UpdateAllUsersSpaceInformation()
        {
            lock (_updateZoneInfoLock)
            {
                if (_updateZoneInfoInProgress)
                {
                    return false;
                }

                _updateZoneInfoInProgress = true;
            }

            try
            {
                var currentUser = UserCache.GetCurrentUser();
                if (currentUser is not { IsLoggedIn: true })
                {
                    return false;
                }

                return await UpdateZoneInfo();
            }
            catch (Exception e)
            {
                // The error is logged and the zone-info fetch is still tried; UpdateZoneInfo
                // catches its own request errors and returns false for them.
                _log.Error("UpdateAllUsersSpaceInformation failed: ", e);

                return await UpdateZoneInfo();
            }
            finally
            {
                // Reset in finally so that a failed or skipped update does not block later ones.
                _updateZoneInfoInProgress = false;
            }
        }

        public long GetAvailableSpace()
        {
            return AvailableSpace;
        }

        public long GetTotalSpace()
        {
            return TotalSpace;
        }

        public event EventHandler<ZoneInfoUpdateEventArgs> ZoneInfoUpdateStatusChanged;

        public long GetSpaceUsedBySnapshots()
        {
            return UsedBySnapshotsSpace;
        }

        /// <summary>
        /// Example: total 300 and available 100 give 200 used.
        /// </summary>
        private long GetUsedSpace()
        {
            return TotalSpace - AvailableSpace;
        }

        protected abstract void SetTotalSpaceAndAvailableSpace(GetZoneInfoResponse[] response);

        private async Task<bool> UpdateZoneInfo()
        {
            RaiseZoneInfoUpdatingEvent(true);

            try
            {
                SetTotalSpaceAndAvailableSpace(await _apiService.ExecuteWithAccessTokenAsync(new GetZoneInfo()));

                _log.Info("Updated Zone Info");

                return true;
            }
            catch (Exception e)
            {
                // Clearing both figures makes HasValidTotalSpace false, so
                // GetUsedVolumeSizeAsString returns an empty string; UsedBySnapshotsSpace keeps
                // its last value.
                AvailableSpace = TotalSpace = -1;

                _log.Error("Failed to update Zone Info", e);
                return false;
            }
            finally
            {
                // Raised in finally so listeners see IsUpdating go back to false after a failure
                // as well as after a success.
                RaiseZoneInfoUpdatingEvent(false);
            }
        }

        private void RaiseZoneInfoUpdatingEvent(bool isUpdating)
        {
            ZoneInfoUpdateStatusChanged?.Invoke(this, new ZoneInfoUpdateEventArgs { IsUpdating = isUpdating });
        }

        public string GetUsedVolumeSizeAsString(string volumeSizeResourceText, bool showAsPercent = true)
        {
            if (true == HasValidTotalSpace())
            {
                var usedDiskSpace = GetRoundedUsedSpacePercentageInternal();
                // NaN comes from 0/0, when the total is 0 and nothing is used; in that case the
                // result is an empty string.
                if (!double.IsNaN(usedDiskSpace))
                {
                    // A non-zero percentage shows as, for example, "66.67%"; a zero percentage, or
                    // showAsPercent false, shows the used bytes in formatted form instead.
                    var usedSpace = showAsPercent && !usedDiskSpace.Equals(0) ? $"{usedDiskSpace}%" : _byteConverter.GetFormattedStringFromBytes(GetUsedSpace());

                    return string.Format(volumeSizeResourceText, usedSpace, _byteConverter.GetFormattedStringFromBytes(TotalSpace));
                }
            }

            return string.Empty;
        }

        public bool HasValidTotalSpace()
        {
            return TotalSpace != -1;
        }

        public bool HasValidAvailableSpace()
        {
            return AvailableSpace != -1;
        }

        public int GetRoundedUsedSpacePercentage()
        {
            // Convert.ToInt32 rounds the two-decimal value again to the nearest whole number, so
            // 66.67 becomes 67.
            return Convert.ToInt32(GetRoundedUsedSpacePercentageInternal());
        }

        private double GetRoundedUsedSpacePercentageInternal()
        {
            // Example: used 200 of total 300 gives 200/300*100 = 66.666..., which rounds to 66.67.
            return Math.Round((Convert.ToDouble(GetUsedSpace()) / Convert.ToDouble(TotalSpace)) * 100, 2);
        }
    }

    public class FenbeNixUserSpaceService : BaseUserSpaceService
    {
        public FenbeNixUserSpaceService(IUserCache userCache, ILogger logger, IApiService apiService, IByteConverter byteConverter) : base(logger, userCache, apiService, byteConverter)
        {

        }

        protected override void SetTotalSpaceAndAvailableSpace(GetZoneInfoResponse[] zones)
        {
            var homeApiPath = UserCache.GetCurrentUser().Home;

            // With exactly one zone it must be named "root". Otherwise the zone named after the
            // user's Home is chosen. First throws if there is no match.
            var zone = zones.Length == 1 ? zones.First(z => z.Name == "root") : zones.First(z => z.Name == homeApiPath);

            AvailableSpace = zone.AvailableSpace;
            UsedBySnapshotsSpace = zone.UsedBySnapshotsSpace;

            // Available and snapshot figures come from the chosen zone, but the quota comes from
            // the nearest ancestor, found through Parent names, that has one.
            while (!zone.Quota.HasValue)
            {
                zone = zones.First(z => z.Name == zone.Parent);
            }

            TotalSpace = zone.Quota.Value;
        }
    }
}
