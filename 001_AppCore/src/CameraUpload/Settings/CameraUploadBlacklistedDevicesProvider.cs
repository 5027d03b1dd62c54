/*
 * Keeps a persisted list of device ids that camera upload ignores, read and written through the
 * settings persister. FilterBlacklistedDevices drops listed devices from a sequence.
 * AddToBlacklist appends an id and saves only when that id is new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Adapter;
using Common.Logging;
using Core.Services;
using WpdNet.Lib.Model;
// ReSharper disable ReturnTypeCanBeEnumerable.Global

namespace App.Core.CameraUpload.Settings
{
    public class CameraUploadBlacklistedDevicesProvider : ICameraUploadBlacklistedDevicesProvider
    {
        private readonly SettingsPersister.ICameraUploadSettingsPersister _cameraUploadSettingsPersister;
        
        public CameraUploadBlacklistedDevicesProvider(
            SettingsPersister.ICameraUploadSettingsPersister cameraUploadSettingsPersister
        )
        {
            _cameraUploadSettingsPersister = cameraUploadSettingsPersister;
        }

        public IEnumerable<WpdRootEntry> FilterBlacklistedDevices(IEnumerable<WpdRootEntry> devices)
        {
            // Because this is an iterator, the list is read once per enumeration, when enumeration
            // starts rather than at the call.
            var blackListedDevices = _cameraUploadSettingsPersister.GetBlacklistedDevicesList();

            foreach (var device in devices)
            {
                // Ids are compared exactly, and each device scans the whole list.
                if (blackListedDevices.All(x => x.DeviceId != device.DeviceId))
                {
                    yield return device;
                }
            }
        }

        public void AddToBlacklist(string deviceId)
        {
            var blackListedDevices = _cameraUploadSettingsPersister.GetBlacklistedDevicesList();

            // An id already present is skipped and nothing is written.
            if (!blackListedDevices.Select(d => d.DeviceId).Contains(deviceId))
            {
                blackListedDevices.Add(new CameraUploadKnownDevice()
                {
                    DeviceId = deviceId
                });

                _cameraUploadSettingsPersister.SaveBlacklistedDevicesList(blackListedDevices);
            }
        }
    }
}
