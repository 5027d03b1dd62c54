/*
 * Item size as a long, keyed by DeviceItemPropertyId at position 11.
 */
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties
{
    public class SizeProperty : BaseWpdProperty<long>
    {
        public SizeProperty()
        {
            FormatId = Constants.DeviceItemPropertyId;
            PositionId = 11;
        }
    }
}
