/*
 * Converts contacts from the common model to the vCard model, either a single contact or a whole
 * collection.
 */
using System.Collections.Generic;
using App.Core.BackupAndRestore.Contacts.Common;
using App.Core.BackupAndRestore.VCard.Model;

namespace App.Core.BackupAndRestore;

public interface ICommonContactsToVCardContactsMapper
{
    IVCardContact Map(CommonContact commonContact);
    IEnumerable<IVCardContact> Map(CommonContacts commonContacts);
}
