/*
 * Shared shape for contact properties that carry a common label, which can be both read and set.
 */
using Common.Infrastructure;

namespace App.Core.BackupAndRestore.Contacts.Common
{
    [NoIocRegistrationRequired]
    public interface ICommonContactProperty
    {
        CommonContactPropertyLabel Label { get; set; }
    }
}
