/*
 * Checks a certificate subject by parsing it into key/value pairs and comparing the CN value with
 * the configured certificate CN.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Updater.Common.Services
{
    public class SignatureSubjectValidator : ISignatureSubjectValidator
    {
        private readonly IUpdaterSettings _updaterSettings;

        public SignatureSubjectValidator(IUpdaterSettings updaterSettings)
        {
            _updaterSettings = updaterSettings;
        }

        public bool Validate(string subject)
        {
            Dictionary<string, string> subjectDictionary = ToDictionary(subject);
            
            return CheckValue(subjectDictionary["CN"], _updaterSettings.CertificateCn);
        }

        private bool CheckValue(string actualValue, string expectedValue)
        {
            if (actualValue == null)
            {
                return false;
            }

            return actualValue == expectedValue;
        }

        private Dictionary<string, string> ToDictionary(string subject)
        {
            // Splits on commas and then on '='; for example, "CN=Foo, O=Bar" gives CN=Foo and
            // O=Bar. A subject without CN makes the lookup in Validate throw KeyNotFoundException,
            // and a repeated key makes ToDictionary throw.
            return subject.Split(',')
                .Select(s => s.Split('='))
                .ToDictionary(a => a[0].Trim(), a => a[1].Trim());
        }
    }
}
