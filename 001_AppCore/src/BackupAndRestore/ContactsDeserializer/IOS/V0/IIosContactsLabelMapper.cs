/*
 * Converts the labels of iOS addresses, emails and telephones into the common model. Unlike the
 * Android mapper, both overload sets take the whole iOS property, so the label type is derived
 * from the property itself rather than from a separate enum value.
 */
using App.Core.BackupAndRestore.Contacts.Common;
using App.Core.BackupAndRestore.Contacts.IOS.V0;
using Common.Infrastructure;

namespace App.Core.BackupAndRestore.ContactsDeserializer.IOS.V0
{
    [NoIocRegistrationRequired]
    public interface IIosContactsLabelMapper
    {
        CommonContactPropertyLabel MapToLabel(IosAddress iosAddress);

        CommonContactPropertyLabel MapToLabel(IosEmail iosEmail);

        CommonContactPropertyLabel MapToLabel(IosTelephone iosTelephone);

        CommonLabelType MapToLabelType(IosAddress iosAddress);

        CommonLabelType MapToLabelType(IosEmail iosEmail);

        CommonLabelType MapToLabelType(IosTelephone iosTelephone);
    }
}
