using System.Linq;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps;

public partial class RemoveMultifoldersContainingCryptOnResync
{
    /// <summary>
    /// True when a folder anywhere below the path holds a valid Crypt.ini, that is, is a crypt
    /// container. A missing path has no children.
    /// </summary>
    private bool HasContainerChild(string path)
    {
        if (!_directory.Exists(path))
        {
            return false;
        }

        return _directory.EnumerateDirectories(path)
            .Any(child => _localContainerIni.ContainsValidIni(child) || HasContainerChild(child));
    }
}
