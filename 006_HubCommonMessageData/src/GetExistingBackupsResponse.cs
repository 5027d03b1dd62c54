/*
 * The existing backups as BackupData; the list starts null until set.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class GetExistingBackupsResponse : IHubMessageData
    {
        public List<BackupData> Backups { get; set; }
    }
}
