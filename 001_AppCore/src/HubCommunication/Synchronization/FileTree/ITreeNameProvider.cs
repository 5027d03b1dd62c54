/*
 * Produces name strings: one from an IReadonlyBaseMember, one from a root name string.
 */
using Common.DB.Models.BaseModels;

namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public interface ITreeNameProvider
    {
        string GetDirName(IReadonlyBaseMember member);

        string GetRootName(string rootName);
    }
}
