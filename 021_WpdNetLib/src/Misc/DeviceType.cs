/*
 * Device categories. Unknown is extra; the others are targets of DeviceTypeProperty's map.
 */
namespace WpdNet.Lib.Misc
{
    public enum DeviceType
    {
        Unknown,
        Generic,
        Camera,
        MediaPlayer,
        Phone,
        Video,
        PersonalInformationManager,
        AudioRecorder
    }
}
