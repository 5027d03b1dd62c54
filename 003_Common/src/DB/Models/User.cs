using System;
using System.Linq;
using Common.Enumerations;
using Common.UserManagement;
using SQLite;

namespace Common.DB.Models
{
    /// <summary>
    /// Row of the User table. The string fields that UserEncryption names are stored encrypted.
    /// Property names match InMemoryUser's, which the mappers rely on.
    /// </summary>
    public class User : BaseModels.BaseModel
    {
        public string Account { get; set; }
        public string Alias { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public EConsentState SendUserStatistics { get; set; }
        public EConsentState ShowMarketingMessages { get; set; }
        public string FenbeNixLanguage { get; set; }
        public string FenbeNixSkin { get; set; }
        public string Home { get; set; }
        public string HomeId { get; set; }
        public bool HasBackupEnabled { get; set; }
        public bool HasCryptEnabled { get; set; }
        public bool HasWebDavFeature { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsOwner { get; set; }
        public bool IsWebDavFeatureEnabled { get; set; }
        public long? ShareTTLInSeconds { get; set; }
        public long? SharelinkTTLInSeconds { get; set; }
        public string NagAccountDetails { get; set; }
        public string RefreshToken { get; set; }
        public string AccessToken { get; set; }
        public DateTime AccessTokenExpirationDate { get; set; }
        public bool IsSelectiveSyncActive { get; set; }
        public bool IsTeamFolderSyncEnabled { get; set; }
        public string UserKeyPassword { get; set; }
        public string SyncFolderPath { get; set; }

        /// <summary>
        /// Shallow copy; every field is a value or an immutable string.
        /// </summary>
        public User Clone()
        {
            return (User)MemberwiseClone();
        }

        /// <summary>
        /// Copies every stored field that the in-memory user has under the same name, Id included.
        /// The access token and its expiry are not on the in-memory user and stay as they are.
        /// </summary>
        public void TakeValuesFrom(InMemoryUser inMemoryUser)
        {
            foreach (var target in typeof(User).GetProperties().Where(p => p.CanWrite))
            {
                var source = typeof(InMemoryUser).GetProperty(target.Name);
                if (source != null && source.CanRead && source.PropertyType == target.PropertyType)
                {
                    target.SetValue(this, source.GetValue(inMemoryUser));
                }
            }
        }
    }
}
