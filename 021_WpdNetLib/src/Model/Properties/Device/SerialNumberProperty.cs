/*
 * Device serial number string, keyed by DevicePropertyId at position 9.
 */
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties.Device
{
    public class SerialNumberProperty : BaseWpdProperty<string>
    {
        public SerialNumberProperty()
        {
            FormatId = Constants.DevicePropertyId;
            PositionId = 9;
        }
    }
}
