/*
 * Turns downloaded backup JSON into models, each method first pulling text through
 * IJsonDownloader. Backup and Files metadata are parsed directly with IJsonConvert. Contacts and
 * calendars need a Backup first: its Id picks the remote file, and the whole object goes to a
 * factory that picks the deserializer. Callers therefore fetch a Backup before asking for contacts
 * or calendars. Media items come back as unparsed JSON text.
 */
using App.Core.BackupAndRestore.CalendarDeserializer;
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Contacts.Common;
using App.Core.BackupAndRestore.ContactsDeserializer;
using Common.Adapter;

namespace App.Core.BackupAndRestore.Downloading;

public class ModelDownloader : IModelDownloader
{
    private readonly IJsonDownloader _jsonDownloader;
    private readonly IJsonConvert _jsonConvert;
    private readonly IContactsDeserializerFacotry _contactsDeserializerFacotry;
    private readonly ICalendarsDeserializerFactory _calendarsDeserializerFactory;

    public ModelDownloader(
        IJsonDownloader jsonDownloader,
        IJsonConvert jsonConvert,
        IContactsDeserializerFacotry contactsDeserializerFacotry,
        ICalendarsDeserializerFactory calendarsDeserializerFactory)
    {
        _jsonDownloader = jsonDownloader;
        _jsonConvert = jsonConvert;
        _contactsDeserializerFacotry = contactsDeserializerFacotry;
        _calendarsDeserializerFactory = calendarsDeserializerFactory;
    }

    /// <summary>
    /// Awaits the download before parsing, so a failed download throws before IJsonConvert runs.
    /// </summary>
    public async Task<Backup> DownloadBackup(CancellationToken cancellationToken)
    {
        string contactsJsonString = await _jsonDownloader.DownloadBackupJson(cancellationToken);

        return _jsonConvert.DeserializeObject<Backup>(contactsJsonString);
    }

    public async Task<Backup> DownloadBackupById(CancellationToken cancellationToken, string backupId)
    {
        string contactsJsonString = await _jsonDownloader.DownloadBackupJsonByBackupId(cancellationToken, backupId);

        return _jsonConvert.DeserializeObject<Backup>(contactsJsonString);
    }

    /// <summary>
    /// Uses the default files path; DownloadFilesByBackupId targets a given backup.
    /// </summary>
    public async Task<Files> DownloadFiles(CancellationToken cancellationToken)
    {
        string contactsJsonString = await _jsonDownloader.DownloadFilesJson(cancellationToken);

        return _jsonConvert.DeserializeObject<Files>(contactsJsonString);
    }

    public async Task<Files> DownloadFilesByBackupId(CancellationToken cancellationToken, string backupId)
    {
        string contactsJsonString =
            await _jsonDownloader.DownloadFilesJsonByBackupId(cancellationToken, backupId);

        return _jsonConvert.DeserializeObject<Files>(contactsJsonString);
    }

    /// <summary>
    /// backup.Id selects the remote file, and the factory receives the whole Backup to choose a
    /// deserializer.
    /// </summary>
    public async Task<CommonContacts> DownloadContacts(
        CancellationToken cancellationToken,
        Backup backup)
    {
        // The text is downloaded before the deserializer is created, so a download failure never
        // reaches the factory.
        string contactsJsonString = await _jsonDownloader.DownloadContactsJson(cancellationToken, backup.Id);
        IContactsDeserializer deserializer = _contactsDeserializerFacotry.CreateContactsDeserializer(backup);

        return deserializer.DeserializeContacts(contactsJsonString);
    }

    /// <summary>
    /// Follows the same order as DownloadContacts, but uses the calendars path and the calendar
    /// deserializer factory.
    /// </summary>
    public async Task<CommonCalendars> DownloadCalendars(
        CancellationToken cancellationToken,
        Backup backup)
    {
        string calendarsJsonString = await _jsonDownloader.DownloadCalendarsJson(cancellationToken, backup.Id);
        ICalendarsDeserializer deserializer = _calendarsDeserializerFactory.CreateCalendarDeserializer(backup);

        return deserializer.DeserializeCalendars(calendarsJsonString);
    }

    /// <summary>
    /// Passes the text through without parsing, so callers must deserialize media items themselves.
    /// </summary>
    public Task<string> DownloadMediaItemsByBackupId(
        CancellationToken cancellationToken,
        string backupId,
        MediaType mediaType)
    {
        return _jsonDownloader.DownloadMediaJsonByBackupId(cancellationToken, backupId, mediaType);
    }
}
