/*
 * Counts and lists connected portable devices through a PortableDeviceManager, and opens or closes
 * a device's COM object. The entry's IsConnected flag is kept in step with the COM object. Callers
 * get the count first and pass it to GetConnectedDevicesIds. Connect and disconnect return at once
 * when the flag already has the wanted state.
 */
namespace WpdNet.Lib.Services
{
    using System;
    using PortableDeviceApiLib;
    using PortableDeviceTypesLib;
    using WpdNet.Lib.Exception;
    using WpdNet.Lib.Misc;
    using WpdNet.Lib.Model;

    public class DeviceConnector : IDeviceConnector
    {
        public uint GetConnectedDevicesCount()
        {
            var manager = new PortableDeviceManagerClass();
            manager.RefreshDeviceList();

            uint count = 1;
            // With a null array, GetDevices only writes the number of devices back into count,
            // overwriting the starting value 1.
            manager.GetDevices(null, ref count);
            return count;
        }

        public string[] GetConnectedDevicesIds(uint count)
        {
            var manager = new PortableDeviceManagerClass();
            var deviceIds = new string[count];
            // count goes in as the array length and comes back as the number of ids written. The
            // array keeps its length, so any slots past the returned count stay null.
            manager.GetDevices(deviceIds, ref count);
            return deviceIds;
        }

        public void ConnectDevice(WpdRootEntry device)
        {
            if (device.IsConnected)
            {
                return;
            }

            try
            {
                // Open is given an empty PortableDeviceValues object as client information, cast
                // between the two interop libraries by way of object.
                PortableDeviceApiLib.IPortableDeviceValues portableDevice = (PortableDeviceApiLib.IPortableDeviceValues)(object)new PortableDeviceValuesClass();
                device.ComDeviceObject.Open(device.DeviceId, portableDevice);
                device.IsConnected = true;
            }
            catch (Exception e)
            {
                // Any failure to open is rethrown as WpdNotConnectedException wrapping the cause,
                // and IsConnected stays false.
                throw new WpdNotConnectedException(e);
            }
        }

        public void DisconnectDevice(WpdRootEntry device)
        {
            if (!device.IsConnected)
            {
                return;
            }

            try
            {
                device.ComDeviceObject.Close();
            }
            catch (Exception)
            {
                //ignore 
            }
            finally
            {
                // The flag is cleared even if Close throws, so a later ConnectDevice tries to open
                // the device again.
                device.IsConnected = false;
            }
        }
    }
}
