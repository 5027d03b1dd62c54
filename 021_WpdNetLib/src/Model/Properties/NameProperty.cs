/*
 * Two item name properties keyed by DeviceItemPropertyId that differ only in position: 12 for
 * AlternativeNameProperty, 4 for NameProperty. Each also carries its own file name extension,
 * stored apart from Value.
 */
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties
{
    public class AlternativeNameProperty : BaseWpdProperty<string>, INameProperty
    {
        public AlternativeNameProperty()
        {
            FormatId = Constants.DeviceItemPropertyId;
            PositionId = 12;
        }

        public string FileNameExtension { get; set; }
    }

    public class NameProperty : BaseWpdProperty<string>, INameProperty
    {
        public NameProperty()
        {
            FormatId = Constants.DeviceItemPropertyId;
            PositionId = 4;
        }

        public string FileNameExtension { get; set; }
    }
}
