/*
 * Picks a contacts deserializer for a backup by its OsFamily string. "android" gives the Android
 * V0 deserializer, "ios" gives the iOS V0 one, and anything else throws NotSupportedException. The
 * JSON adapter and both mappers are injected once and shared by every deserializer this factory
 * builds.
 */
using Android = App.Core.BackupAndRestore.ContactsDeserializer.Android;
using IOS = App.Core.BackupAndRestore.ContactsDeserializer.IOS;
using Common.Adapter;

namespace App.Core.BackupAndRestore.ContactsDeserializer;

public class ContactsDeserializerFacotry : IContactsDeserializerFacotry
{
    private readonly IJsonConvert _jsonConvert;
    private readonly IOS.V0.IIosContactsMapper _iosContactsMapper;
    private readonly Android.V0.IAndroidContactsMapper _androidContactsMapper;

    public ContactsDeserializerFacotry(
        IJsonConvert jsonConvert,
        IOS.V0.IIosContactsMapper iosContactsMapper,
        Android.V0.IAndroidContactsMapper androidContactsMapper)
    {
        _jsonConvert = jsonConvert;
        _iosContactsMapper = iosContactsMapper;
        _androidContactsMapper = androidContactsMapper;
    }

    public IContactsDeserializer CreateContactsDeserializer(Backup backup)
    {
        if (IsAndroidBackup(backup))
        {
            return CreateAndroidV0ContactsDeserializer();
        }

        if (IsAppleIosBackup(backup))
        {
            return CreateIosV0ContactsDeserializer();
        }

        // Matching is exact and case-sensitive, so "iOS", "Android" or a null OsFamily all end up
        // here.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Public, so a caller can get a V0 deserializer without a Backup. Each call builds a new
    /// instance.
    /// </summary>
    public Android.V0.AndroidContactsDeserializer CreateAndroidV0ContactsDeserializer()
    {
        return new Android.V0.AndroidContactsDeserializer(_jsonConvert, _androidContactsMapper);
    }

    public IOS.V0.IosContactsDeserializer CreateIosV0ContactsDeserializer()
    {
        return new IOS.V0.IosContactsDeserializer(_jsonConvert, _iosContactsMapper);
    }

    private static bool IsAppleIosBackup(Backup backup)
    {
        return backup.OsFamily == "ios";
    }

    private static bool IsAndroidBackup(Backup backup)
    {
        return backup.OsFamily == "android";
    }

}
