/*
 * Device manufacturer string, keyed by DevicePropertyId at position 7.
 */
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties.Device
{
    public class ManufacturerProperty : BaseWpdProperty<string>
    {
        public ManufacturerProperty()
        {
            FormatId = Constants.DevicePropertyId;
            PositionId = 7;
        }
    }
}
