/*
 * Login state and alias, bundled with profile, feature, tracking and machine data; FeatureData
 * says which features the plan has.
 */
namespace Hub.Common.MessageData
{
    public class GetLoginInfoResponseData : IHubMessageData
    {
        public bool IsLoggedIn { get; set; }
        public string Alias { get; set; }
        public ProfileData ProfileData { get; set; }
        public FeatureData FeatureData { get; set; }
        public InitTrackingData InitTrackingData { get; set; }
        public MachineData MachineData { get; set; }
    }
}
