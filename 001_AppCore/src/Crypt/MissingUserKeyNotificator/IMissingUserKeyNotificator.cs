/*
 * Shows a missing user key notice when its own conditions call for it.
 */
namespace App.Core.Crypt.MissingUserKeyNotificator
{
    public interface IMissingUserKeyNotificator
    {
        void NotifyIfNecessary();
    }
}
