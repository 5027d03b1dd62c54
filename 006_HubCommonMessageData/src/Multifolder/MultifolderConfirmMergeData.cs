/*
 * Confirms the merge for the multifolder at the given local path.
 */
using Hub.Common.MessageData;

namespace Hub.Common.MessageData.Multifolder
{
    public class MultifolderConfirmMergeData : IHubMessageData
    {
        public string LocalPath { get; set; }
    }
}
