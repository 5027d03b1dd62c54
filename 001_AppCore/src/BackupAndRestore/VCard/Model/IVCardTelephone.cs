/*
 * Telephone number whose TelephoneType is a sequence, so one number may carry several types.
 */
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.VCard.Model
{
    
    public interface IVCardTelephone : IVCardProperty
    {
        IEnumerable<VCardTelephoneType> TelephoneType { get; }

        string Number { get; }
    }
}
