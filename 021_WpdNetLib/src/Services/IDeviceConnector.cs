/*
 * Lists and connects devices. WpdManager asks for the count first and requests ids only when it is
 * nonzero.
 */
using PortableDeviceApiLib;
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model;

namespace WpdNet.Lib.Services
{
    public interface IDeviceConnector
    {
        uint GetConnectedDevicesCount();
        string[] GetConnectedDevicesIds(uint count);

        void ConnectDevice(WpdRootEntry device);

        void DisconnectDevice(WpdRootEntry device);
    }
}
