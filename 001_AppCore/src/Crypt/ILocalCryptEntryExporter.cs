/*
 * Exports a container to a target location, with write-only progress reporting.
 */
namespace App.Core.Crypt
{
    public interface ILocalCryptEntryExporter
    {
        IProgress<int> Progress { set; }

        void ExportContainerTo(string targetLocation);
    }
}
