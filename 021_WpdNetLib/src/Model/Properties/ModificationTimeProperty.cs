/*
 * Item modification time keyed by DeviceItemPropertyId at position 19. Value keeps the raw string;
 * the nullable Date holds a DateTime form, set separately.
 */
using System;
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties
{
    public class ModificationTimeProperty : BaseWpdProperty<string>
    {
        public DateTime? Date { get; set; }

        public ModificationTimeProperty()
        {
            FormatId = Constants.DeviceItemPropertyId;
            PositionId = 19;
        }
    }
}
