/*
 * Turns the device ids reported by the WPD manager into root entries for listing, and loads a
 * chosen device's items into a FullyLoadedWpd.
 */
using App.Core.CameraUpload.Models;
using Common.Logging;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using WpdNet.Lib.Model;
using WpdNet.Lib.Services;

namespace App.Core.CameraUpload
{
    public class WpdEntryFetcher : IWpdEntryFetcher
    {
        private readonly IWpdManager _wpdManager;
        private readonly ILogger _logger;

        public WpdEntryFetcher(IWpdManager wpdManager, ILogger logger)
        {
            _wpdManager = wpdManager;
            _logger = logger;
        }

        public ICollection<WpdRootEntry> GetConnectedDevicesListing()
        {
            var deviceIds = _wpdManager.GetConnectedDevices();

            var rawFetchedDevices = new Collection<WpdRootEntry>();
            // A device whose information fails to load is logged and left out, so the listing can
            // be shorter than the id list without the call failing.
            foreach(var deviceId in deviceIds)
            {
                try
                {
                    var rootEntry = _wpdManager.LoadDeviceInformation(deviceId);
                    rawFetchedDevices.Add(rootEntry);
                }
                catch(Exception e)
                {
                    _logger.Warn("GetConnectedDevicesListing: Failed to LoadDeviceInformation with deviceId '" + deviceId + "'", e);
                }
            }

            return rawFetchedDevices;
        }

        /// <summary>
        /// Awaits loading of the device items for the given root entry, passing the token through
        /// for cancellation, and then wraps that same entry. Any exception from the load reaches
        /// the caller.
        /// </summary>
        public async Task<FullyLoadedWpd> LoadContentAsync(WpdRootEntry rootEntry, CancellationToken token)
        {
            await _wpdManager.LoadDeviceItemsAsync(rootEntry, token);

            return new FullyLoadedWpd(rootEntry);
        }
    }
}
