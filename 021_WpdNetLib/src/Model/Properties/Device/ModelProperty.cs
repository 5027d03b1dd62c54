/*
 * Device model string, keyed by DevicePropertyId at position 8.
 */
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties.Device
{
    public class ModelProperty : BaseWpdProperty<string>
    {
        public ModelProperty()
        {
            FormatId = Constants.DevicePropertyId;
            PositionId = 8;
        }
    }
}
