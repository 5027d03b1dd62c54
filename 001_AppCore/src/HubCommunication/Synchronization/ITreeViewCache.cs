/*
 * Holds tree view data added per member with a ContentKey and looked up by pid through a Try
 * pattern with an out value. Parameterless calls clear it, test whether it is empty, and save,
 * reset to or drop a saved copy.
 */
using Common.DB.Models.BaseModels;
using Crypt;

namespace App.Core.HubCommunication.Synchronization
{
    public interface ITreeViewCache
    {
        void Clear();

        void Add(IReadonlyBaseMember baseMember, ContentKey subscriptionInfoPlainKey);

        bool TryGetCachedData(string pid, out CachedTreeViewData cachedTreeViewData);

        bool IsEmpty();

        void SaveCache();

        void ResetToSavedCache();

        void DropSavedCache();
    }
}
