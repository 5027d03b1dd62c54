/*
 * Holds the signed-in user's profile in memory and refreshes parts of it from other user records
 * by reflection. Each public property carries one marker attribute that sorts it into a group.
 * Locally managed values are copied from a database user, and API-managed values from a user
 * fetched from the API. Derived and not-managed properties are left alone by both copies. A copy
 * matches properties by name, so a field only takes part if the source type has a property with
 * the same name.
 */
using Common.DB.Models;
using Common.Enumerations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Common.UserManagement
{
    public class InMemoryUser: ICloneable
    {
        [LocallyManagedProperty]
        public long Id { get; set; }

        [ApiManagedProperty]
        public string Account { get; set; }

        [ApiManagedProperty]
        public string Alias { get; set; }

        [ApiManagedProperty]
        public string Description { get; set; }

        [ApiManagedProperty]
        public string Email { get; set; }

        [LocallyManagedProperty]
        public EConsentState SendUserStatistics { get; set; }

        [LocallyManagedProperty]
        public EConsentState ShowMarketingMessages { get; set; }

        [ApiManagedProperty]
        public string FenbeNixLanguage { get; set; }

        [ApiManagedProperty]
        public string FenbeNixSkin { get; set; }

        [ApiManagedProperty]
        public virtual string Home { get; set; }

        [ApiManagedProperty]
        public virtual string HomeId { get; set; }

        [ApiManagedProperty]
        public bool HasBackupEnabled { get; set; }

        [ApiManagedProperty]
        public bool HasCryptEnabled { get; set; }

        [ApiManagedProperty]
        public bool HasWebDavFeature { get; set; }

        [ApiManagedProperty]
        public bool IsAdmin { get; set; }

        [ApiManagedProperty]
        public bool IsOwner { get; set; }

        [ApiManagedProperty]
        public bool IsWebDavFeatureEnabled { get; set; }

        [ApiManagedProperty]
        public long? ShareTTLInSeconds { get; set; }

        [ApiManagedProperty]
        public long? SharelinkTTLInSeconds { get; set; }

        [ApiManagedProperty]
        public string NagAccountDetails { get; set; }

        [ApiManagedProperty]
        public string RefreshToken { get; set; }

        [LocallyManagedProperty]
        public bool IsSelectiveSyncActive { get; set; }

        [LocallyManagedProperty]
        public bool IsTeamFolderSyncEnabled { get; set; }

        /// <summary>
        /// True for any refresh token that is not null, empty or whitespace; no expiry is checked.
        /// </summary>
        [DerivedProperty]
        public bool IsLoggedIn => !string.IsNullOrWhiteSpace(RefreshToken);

        [LocallyManagedProperty]
        public string UserKeyPassword { get; set; }

        [LocallyManagedProperty]
        public virtual string SyncFolderPath { get; set; }

        /// <summary>
        /// With team folder sync on, the API root is "/" rather than the user's Home.
        /// </summary>
        [DerivedProperty]
        public virtual string CurrentApiSyncRootPath => IsTeamFolderSyncEnabled ? AbsoluteApiRoot : Home;

        [DerivedProperty]
        public string CurrentAliasFolderPath => IsTeamFolderSyncEnabled
            ? AliasFolderPathForTeamFolderEnabled
            : SyncFolderPath;

        [DerivedProperty]
        public string TeamFolderRootPath => SyncFolderPath;
        
        [NotManagedProperty]
        public virtual bool IsReinstall { get; set; }
        
        [NotManagedProperty]
        public virtual bool IsNewUser { get; set; }
        
        /// <summary>
        /// A const is not a property, so the reflection copy never sees it, whatever its attribute.
        /// </summary>
        [NotManagedProperty]
        public const string AbsoluteApiRoot = "/";

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every field declared here is a value or a string,
        /// so the copy shares no changeable state with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The account counts as premium when the details string contains a capital P anywhere,
        /// compared case-sensitively.
        /// </summary>
        public bool IsPremiumAccount()
        {
            return NagAccountDetails != null && NagAccountDetails.Contains(PremiumAccountIndicatorLetter);
        }

        private const string PremiumAccountIndicatorLetter = "P";
        
        private string AliasFolderPathForTeamFolderEnabled => Path.Combine(SyncFolderPath, Constants.UsersFolderName, Alias);

        public void UpdatePartiallyFromDbUser(User dbUser)
        {
            UpdatePropertiesWithAttribute<LocallyManagedProperty>(dbUser);
        }

        private void UpdatePropertiesWithAttribute<T>(User dbUser)
        {
            foreach (var property in GetPropertyInfos<T>())
            {
                FillObject(this, dbUser, property.Name);
            }
        }

        public void UpdatePartialCurrentUserFromApi(User userFromApi)
        {
            UpdatePropertiesWithAttribute<ApiManagedProperty>(userFromApi);
        }

        /// <summary>
        /// Picks the properties whose first custom attribute is exactly T. First throws on a
        /// property with no attribute, so every public property must keep one, and only the first
        /// attribute counts if more are added.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetPropertyInfos<T>()
        {
            return typeof(InMemoryUser).GetProperties().Where(p => p.CustomAttributes.First().AttributeType == typeof(T));
        }

        /// <summary>
        /// Copies one value when both objects have a public property of that name. SetValue throws
        /// if the source value cannot be assigned to the target property's type.
        /// </summary>
        private static void FillObject(object target, object source, string propertyName)
        {
            var targetProperty = target.GetType().GetProperty(propertyName);
            var sourceProperty = source.GetType().GetProperty(propertyName);
            if (targetProperty != null && sourceProperty != null)
            {
                targetProperty.SetValue(target, GetPropValue(source, propertyName));
            }
        }

        private static object GetPropValue(object src, string propName)
        {
            return src.GetType().GetProperty(propName)?.GetValue(src, null);
        }
    }

    public sealed class LocallyManagedProperty : Attribute
    {
    }

    public sealed class ApiManagedProperty : Attribute
    {
    }

    public sealed class NotManagedProperty : Attribute
    {
    }

    public sealed class DerivedProperty : Attribute
    {
    }
}
