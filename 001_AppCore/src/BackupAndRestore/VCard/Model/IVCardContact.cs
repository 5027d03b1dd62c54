/*
 * Read-only contact used to build vCards: single-valued name parts, birthday and organization,
 * plus sequences of typed telephones, emails and addresses.
 */
using Common.Infrastructure;
using System;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.VCard.Model
{
    [NoIocRegistrationRequired]
    public interface IVCardContact
    {
        string FullName { get; }

        string FamilyName { get; }

        string GivenName { get; }

        string AdditionalName { get; }

        string HonorificPrefix { get; }

        string HonorificSuffix { get; }

        /// <summary>
        /// Non-nullable, so a contact always carries some date here.
        /// </summary>
        DateTime Birthday { get; }

        string Organization { get; }

        IEnumerable<IVCardTelephone> Telephones { get; }

        IEnumerable<IVCardEmail> Emails { get; }

        IEnumerable<IVCardAddress> Addresses { get; }
    }
}
