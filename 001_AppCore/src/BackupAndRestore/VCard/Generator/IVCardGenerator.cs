/*
 * Produces vCard text for a single contact, or for several contacts combined into one string.
 */
using App.Core.BackupAndRestore.VCard.Model;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.VCard.Generator
{
    public interface IVCardGenerator
    {
        string Generate(IVCardContact vCardContact);
        string Generate(IEnumerable<IVCardContact> vCardContacts);
    }
}
