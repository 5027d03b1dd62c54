using Crypt;
using System.ComponentModel;

namespace Core.Crypt
{
    /// <summary>
    ///  Service which checks if there is an up to date Crypt.key (version) in terms of differences between
    ///  the user's account (it may have been recreated by another session) and the user settings.
    ///  If not, then the service returns the valid one.
    /// </summary>
    public interface IUserKeyManager : INotifyPropertyChanged
    {
        /// <summary>
        /// The Crypt.key as object.
        /// </summary>
        global::Crypt.UserKey UserKey { get; set; }
        /// <summary>
        /// True when a Crypt.key is currently loaded.
        /// </summary>
        bool HasUserKey { get; }

        /// <summary>
        /// Contains the binary data of the Crypt.key if exists and required
        /// </summary>
        byte[] UserKeyFileBytes { get; set; }
        /// <summary>
        /// Loads the key data; ReloadUserKeyData loads it again, for example after the account's
        /// key changed.
        /// </summary>
        void Initialize();
        void ReloadUserKeyData();

        /// <summary>
        /// By calling this method, this object is not able to decrypt the encrypted names any longer.
        /// </summary>
        void UnsetUserKeyInMemory();
    }
}
