/*
 * Turns the contacts downloaded for a backup into restore items. Each item carries the original
 * contact together with its rendered vCard text. GetContacts downloads the contacts, maps each one
 * to the vCard model and passes it to the generator. The length of the generated text becomes the
 * item's size.
 */
using App.Core.BackupAndRestore.Downloading;
using App.Core.BackupAndRestore.VCard.Generator;
using App.Core.BackupAndRestore.VCard.Model;

namespace App.Core.BackupAndRestore;

public class ContactRestoreItemListProvider : IContactRestoreItemListProvider
{
    private readonly IModelDownloader _modelDownloader;
    private readonly ICommonContactsToVCardContactsMapper _commonContactsToVCardContactsMapper;
    private readonly IVCardGenerator _vCardGenerator;

    public ContactRestoreItemListProvider(
        IModelDownloader modelDownloader,
        ICommonContactsToVCardContactsMapper commonContactsToVCardContactsMapper,
        IVCardGenerator vCardGenerator)
    {
        _modelDownloader = modelDownloader;
        _commonContactsToVCardContactsMapper = commonContactsToVCardContactsMapper;
        _vCardGenerator = vCardGenerator;
    }

    public async Task<List<RestoreItem>> GetContacts(Backup backup, CancellationToken ct)
    {
        // ToList converts every contact right away, so a failure while mapping or generating any
        // single contact fails the whole call.
        return (await _modelDownloader.DownloadContacts(ct, backup))
            .Contacts
            .Select(ToRestoreItem)
            .ToList();
    }

    private RestoreItem ToRestoreItem(Contacts.Common.CommonContact commonContact)
    {
        var vCardText = ToVCardText(commonContact);

        // Items are always created as contact files, and the text is kept on the item, so later
        // steps can write it without generating it again.
        return new RestoreItem
        {
            RestoreType = RestoreType.Contacts,
            FileSystemType = FileSystemType.File,
            Contact = commonContact,
            VCardText = vCardText,
            SizeInBytes = vCardText.Length
        };
    }

    private string ToVCardText(Contacts.Common.CommonContact commonContact)
    {
        // Mapping must come first because the generator works on the vCard model, not on the
        // common contact.
        var vCardContact = _commonContactsToVCardContactsMapper.Map(commonContact);
        return _vCardGenerator.Generate(vCardContact);
    }
}
