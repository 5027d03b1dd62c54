/*
 * The multifolder list as MultifolderListItem rows; the list starts null until set.
 */
using Hub.Common.MessageData;

using System.Collections.Generic;

namespace Hub.Common.MessageData.Multifolder
{
    public class MultifolderListResponseData : IHubMessageData
    {
        public List<MultifolderListItem> Multifolders { get; set; }
    }
}
