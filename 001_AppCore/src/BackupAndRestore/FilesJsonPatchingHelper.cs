using System.Text;
using Common.Adapter;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// files.json is the model serialized as UTF-8 without indentation, so it ends in the list's
    /// closing "]}": an item goes right before it, e.g. {"items":[A]} becomes {"items":[A,B]}.
    /// </summary>
    public class FilesJsonPatchingHelper : IFilesJsonPatchingHelper
    {
        private const string Closing = "]}";

        private readonly IJsonConvert _jsonConvert;

        public FilesJsonPatchingHelper(IJsonConvert jsonConvert)
        {
            _jsonConvert = jsonConvert;
        }

        public long GetInitialOffset(Files files)
        {
            return Encoding.UTF8.GetByteCount(_jsonConvert.SerializeObject(files)) - Closing.Length;
        }

        public FilesJsonPatchingData GetPatchingData(Files files, BackupItem backupItem)
        {
            var separator = files.Items.Count > 0 ? "," : string.Empty;
            return new FilesJsonPatchingData
            {
                Offset = files.Offset,
                Data = Encoding.UTF8.GetBytes(separator + _jsonConvert.SerializeObject(backupItem) + Closing)
            };
        }

        public long GetOffsetIncrement(FilesJsonPatchingData patchingData)
        {
            return patchingData.Data.Length - Closing.Length;
        }
    }
}
