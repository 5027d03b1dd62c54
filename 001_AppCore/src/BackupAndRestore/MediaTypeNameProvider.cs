namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Named like the backup's other parts ("files", files.json, contacts.json, calendars.json):
    /// "images", "videos" and "audios", with their lists in images.json, videos.json and
    /// audios.json; a restore puts them into "Images", "Videos" and "Audios".
    /// </summary>
    public class MediaTypeNameProvider : IMediaTypeNameProvider
    {
        public string GetRemoteDirectoryName(MediaType mediaType) => PluralName(mediaType);

        public string GetJsonName(MediaType mediaType) => $"{PluralName(mediaType)}.json";

        public string GetRestoreRootDirectoryName(MediaType mediaType)
        {
            var name = PluralName(mediaType);
            return char.ToUpperInvariant(name[0]) + name.Substring(1);
        }

        private static string PluralName(MediaType mediaType) => mediaType switch
        {
            MediaType.Image => "images",
            MediaType.Video => "videos",
            MediaType.Audio => "audios",
            _ => throw new ArgumentOutOfRangeException(nameof(mediaType), mediaType, null)
        };
    }
}
