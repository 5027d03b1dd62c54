/*
 * Device type keyed by DevicePropertyId at position 15. Value holds the raw number and Type the
 * mapped DeviceType.
 */
using System.Collections.Generic;
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties.Device
{
    public class DeviceTypeProperty : BaseWpdProperty<long>
    {
        public DeviceType Type { get; set; }

        public DeviceTypeProperty()
        {
            FormatId = Constants.DevicePropertyId;
            PositionId = 15;
        }

        /// <summary>
        /// Raw number to enum map: 3 gives Phone. Numbers outside 0 to 6 have no key, and Unknown
        /// is never a target.
        /// </summary>
        public static readonly Dictionary<long, DeviceType> PopertyValueDeviceTypeMap = new Dictionary<long, DeviceType>
        {
            {0, DeviceType.Generic},
            {1, DeviceType.Camera},
            {2, DeviceType.MediaPlayer},
            {3, DeviceType.Phone},
            {4, DeviceType.Video},
            {5, DeviceType.PersonalInformationManager},
            {6, DeviceType.AudioRecorder},
        };
    }
}
