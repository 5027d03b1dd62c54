namespace App.Core.Crypt
{
    /// <summary>
    /// Path helpers that keep the export layout consistent.
    /// </summary>
    public interface ILocalCryptExportPath
    {
        string Combine(params string[] localPaths);

        /// <summary>
        /// This is a helper extension method built around the native api .Net method for creating the relative path
        /// </summary>
        string GetRelativePath(string basePath, string localPath);
    }
}
