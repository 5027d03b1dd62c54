/*
 * Base for typed vCard properties; address, email and telephone each carry one VCardPropertyType.
 */
using Common.Infrastructure;

namespace App.Core.BackupAndRestore.VCard.Model
{
    [NoIocRegistrationRequired]
    public interface IVCardProperty
    {
        VCardPropertyType PropertyType { get; }
    }
}
