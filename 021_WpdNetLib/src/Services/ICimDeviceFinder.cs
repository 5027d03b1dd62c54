/*
 * Looks up the CIM device record matching a device id.
 */
using WpdNet.Lib.Model;

namespace WpdNet.Lib.Services
{
    public interface ICimDeviceFinder
    {
        CimDevice FindWin32DriveByWpdId(string wpdDeviceId);
    }
}
