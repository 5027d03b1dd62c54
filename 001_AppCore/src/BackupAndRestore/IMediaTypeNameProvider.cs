namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The names under which a mobile backup keeps each media type.
    /// </summary>
    public interface IMediaTypeNameProvider
    {
        /// <summary>
        /// The folder of the media's files in the backup on the server.
        /// </summary>
        string GetRemoteDirectoryName(MediaType mediaType);

        /// <summary>
        /// The list of the media's items in the backup on the server.
        /// </summary>
        string GetJsonName(MediaType mediaType);

        /// <summary>
        /// The folder a restore puts the media's files in.
        /// </summary>
        string GetRestoreRootDirectoryName(MediaType mediaType);
    }
}
