using System.Collections.Generic;
using AutoMapper;
using Contacts.Common;
using VCard.Model;

namespace App.Core.BackupAndRestore;

public interface ICommonContactsToVCardContactsMapper
{
    IVCardContact Map(CommonContact commonContact);
    IEnumerable<IVCardContact> Map(CommonContacts commonContacts);
}
