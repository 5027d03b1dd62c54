/*
 * Pairs the local and cloud records of a key file.
 */
using Common.DB.Models;

namespace Sync.Persistence.DataTransferObjects
{
    public class KeyFileMetadata
    {
        public LocalMember LocalKeyFile { get; set; }
        public CloudMember CloudKeyFile { get; set; }
    }
}
