/*
 * Derives a string from an InMemoryUser.
 */
using Common.UserManagement;

namespace App.Core.HubCommunication.Login
{
    public interface IUserTrackingId
    {
        string Hashed(InMemoryUser user);
    }
}
