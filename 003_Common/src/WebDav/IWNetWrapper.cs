using System.Collections.Generic;
using System.Security;

namespace Common.WebDav
{
    /// <summary>
    /// Maps and unmaps network drives by letter. It also lists existing drives and the drive
    /// letters already taken.
    /// </summary>
    public interface IWNetWrapper
    {
        NetDriveCreationResult CreateNewNetDrive(char driveLetter, string userName, SecureString password);
        List<WebDavConnection> GetExistingNetDrives();
        void DeleteNetDrive(string alias);
        List<char> GetTakenNetDriveLetters();
    }
}
