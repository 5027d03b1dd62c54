/*
 * Data contract for the settings file; the import mode is stored under the JSON name
 * "import_mode".
 */
using System.Runtime.Serialization;

namespace App.Core.CameraUpload.Settings
{
    [DataContract]
    public class CameraUploadSettingsFile
    {
        #pragma warning disable CA1822
        [DataMember(Name = "import_mode")]
        public CameraUploadImportMode ImportMode { get; set; }
        #pragma warning restore CA1822
    }
}
