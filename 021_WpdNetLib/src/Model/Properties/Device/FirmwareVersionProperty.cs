/*
 * Device firmware version string, keyed by DevicePropertyId at position 3.
 */
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties.Device
{
    public class FirmwareVersionProperty : BaseWpdProperty<string>
    {
        public FirmwareVersionProperty()
        {
            FormatId = Constants.DevicePropertyId;
            PositionId = 3;
        }
    }
}
