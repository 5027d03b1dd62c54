/*
 * Wraps a device entry for selection lists, capturing its id, its drive letters and a display name
 * computed once in the constructor.
 */
using System;
using System.Linq;
using Common.Extensions;
using WpdNet.Lib.Model;

namespace App.Core.CameraUpload.Models
{
    public class DeviceSelectionItem
    {   
        public DeviceSelectionItem(WpdRootEntry wpdDevice)
        {
            DeviceId = wpdDevice.DeviceId;
            // DriveLetters must be set before CreateDeviceName, which reads it.
            DriveLetters = GetDriveletter(wpdDevice);
            DeviceDisplayName = CreateDeviceName(wpdDevice);
        }
        public string DeviceId { get; }
        public string[] DriveLetters { get; }

        public string DeviceDisplayName { get; }

        private string[] GetDriveletter(WpdRootEntry wpdDevice)
        {
            // A device without CimDevice, or with null letters, gets an empty array instead of
            // null.
            return wpdDevice.CimDevice?.DriveLetters ?? Array.Empty<string>();
        }
        
        private string CreateDeviceName(WpdRootEntry wpdDevice)
        {
            var basicDeviceName = wpdDevice.ToString().Trim();
            if (DriveLetters.IsNullOrEmpty())
            {
                return basicDeviceName;
            }

            var firstDriveletter = DriveLetters.First();
            // Appends the first drive letter unless the name already contains it; for example,
            // "Camera" with "E:" becomes "Camera (E:)".
            if (!basicDeviceName.Contains(firstDriveletter))
            {
                basicDeviceName = $"{basicDeviceName} ({firstDriveletter})";
            }
                
            return basicDeviceName;
        }

        public override string ToString()
        {
            return DeviceDisplayName;
        }
    }
}
