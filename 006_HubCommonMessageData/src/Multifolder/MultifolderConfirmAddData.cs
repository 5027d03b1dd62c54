/*
 * Confirms adding the multifolder at the given local path.
 */
using Hub.Common.MessageData;

namespace Hub.Common.MessageData.Multifolder
{
    public class MultifolderConfirmAddData : IHubMessageData
    {
        public string LocalPath { get; set; }
    }
}
