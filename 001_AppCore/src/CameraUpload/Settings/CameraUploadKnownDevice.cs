/*
 * Serializable device record whose id is stored under the JSON name "id".
 */
using System.Runtime.Serialization;

namespace App.Core.CameraUpload.Settings
{
    [DataContract]
    public class CameraUploadKnownDevice
    {
        #pragma warning disable CA1822
        [DataMember(Name = "id")]
        public string DeviceId { get; set; }
        #pragma warning restore CA1822
    }
}
