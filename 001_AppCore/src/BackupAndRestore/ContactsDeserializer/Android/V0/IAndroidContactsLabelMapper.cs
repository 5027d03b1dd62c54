/*
 * Converts the labels of Android addresses, emails and telephones into the common model, either as
 * a full label object or as the narrowed common label type.
 */
using App.Core.BackupAndRestore.Contacts.Android.V0;
using App.Core.BackupAndRestore.Contacts.Common;
using Common.Infrastructure;

namespace App.Core.BackupAndRestore.ContactsDeserializer.Android.V0
{
    [NoIocRegistrationRequired]
    public interface IAndroidContactsLabelMapper
    {
        CommonContactPropertyLabel MapToLabel(AndroidAddress androidAddress);

        CommonContactPropertyLabel MapToLabel(AndroidEmail androidEmail);

        CommonContactPropertyLabel MapToLabel(AndroidTelephone androidTelephone);

        /// <summary>
        /// The label-type overloads take only the Android enum value, not the whole property, so
        /// they can be used wherever just the enum is at hand.
        /// </summary>
        CommonLabelType MapToLabelType(AndroidAddressLabelType androidAddressLabelType);

        CommonLabelType MapToLabelType(AndroidEmailLabelType androidEmailLabelType);

        CommonLabelType MapToLabelType(AndroidTelephoneLabelType androidTelephoneLabelType);
    }
}
