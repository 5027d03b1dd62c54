/*
 * Holds the current and new overflow file records on both the local and the cloud side.
 */
using Common.DB.Models;

namespace Sync.Persistence.DataTransferObjects
{
    public class OverflowFileMetadata
    {
        public LocalMember CurrentLocalOverflowFile { get; set; }
        public LocalMember NewLocalOverflowFile { get; set; }

        public CloudMember CurrentCloudOverflowFile { get; set; }
        public CloudMember NewCloudOverflowFile { get; set; }
    }
}
