/*
 * Errors from exporting the key; the list starts empty, not null.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class ExportKeyResponse : IHubMessageData
    {
        public List<string> Errors { get; set; } = new List<string>();
    }
}
