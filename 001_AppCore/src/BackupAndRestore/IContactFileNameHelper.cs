/*
 * Derives a file name string from a contact in the common model.
 */
using App.Core.BackupAndRestore.Contacts.Common;

namespace App.Core.BackupAndRestore;

public interface IContactFileNameHelper
{
    string GetContactFileName(CommonContact commonContact);
}
