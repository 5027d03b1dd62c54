/*
 * Device friendly name string, keyed by DevicePropertyId at position 12.
 */
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties.Device
{
    public class FriendlyNameProperty : BaseWpdProperty<string>
    {
        public FriendlyNameProperty()
        {
            FormatId = Constants.DevicePropertyId;
            PositionId = 12;
        }
    }
}
