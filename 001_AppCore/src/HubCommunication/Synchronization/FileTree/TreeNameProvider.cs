/*
 * Chooses the names shown in the tree view, with a resource name used in place of a root that has
 * no name.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using App.Core.Services;

namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public class TreeNameProvider : ITreeNameProvider
    {
        private readonly IResourcesProvider _resourcesProvider;

        public TreeNameProvider(IResourcesProvider resourcesProvider)
        {
            _resourcesProvider = resourcesProvider;
        }

        public string GetDirName(IReadonlyBaseMember member)
        {
            // For an ApiMember a non-empty LocalName wins over Name.
            var dirName = member is ApiMember apiMember && !string.IsNullOrEmpty(apiMember.LocalName)
                ? apiMember.LocalName
                : member.Name;

            // A member with no parent and an empty Name shows TriViewerRootName even when its
            // LocalName is set, because the check looks only at Name.
            return IsRootWithNoName(member) ? _resourcesProvider.TriViewerRootName : dirName;
        }

        public string GetRootName(string rootName)
        {
            return string.IsNullOrEmpty(rootName) ? _resourcesProvider.TriViewerRootName : rootName;
        }

        private static bool IsRootWithNoName(IReadonlyBaseMember member)
        {
            return !member.HasParent && string.IsNullOrEmpty(member.Name);
        }
    }
}
