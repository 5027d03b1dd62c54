/*
 * Turns contact models into the context tree that VCardUnparser walks. Each contact becomes one
 * VCardContext whose content lines are built in a fixed order: full name, structured name,
 * birthday and organization first, then one line per email, telephone and address. Every node is
 * made through IVCardContextFactory and every property name comes from IVCardPropertyNameProvider,
 * so output spelling is decided there. Email and address lines carry a TYPE parameter taken from
 * the property type, and telephone lines also add the lowercased names of their telephone types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App.Core.BackupAndRestore.VCard.Model;
using App.Core.BackupAndRestore.VCard.Unparser.Contexts;

namespace App.Core.BackupAndRestore.VCard.Unparser
{
    public class VCardParseTreeFactory : IVCardParseTreeFactory
    {
        /// <summary>
        /// Basic date form without separators; for example, a birthday of 7 March 1990 becomes
        /// 19900307.
        /// </summary>
        private const string BirthdayFormat = "yyyyMMdd";

        /// <summary>
        /// Builds every node of the tree; this class constructs no context directly.
        /// </summary>
        private readonly IVCardContextFactory _vCardContextFactory;
        private readonly IVCardPropertyNameProvider _vCardPropertyNameProvider;

        public VCardParseTreeFactory(IVCardContextFactory vCardContextFactory,
            IVCardPropertyNameProvider vCardPropertyNameProvider)
        {
            _vCardContextFactory = vCardContextFactory;
            _vCardPropertyNameProvider = vCardPropertyNameProvider;
        }

        /// <summary>
        /// Builds the tree for a single contact. The IEnumerable overload wraps several such trees
        /// in one entity context.
        /// </summary>
        public IVCardContext CreateVCardParseTree(IVCardContact vCardContact)
        {
            return CreateVCardContext(vCardContact);
        }

        /// <summary>
        /// The four single lines are always created, whatever the contact's values are. The three
        /// repeating kinds follow in email, telephone, address order, each in the order of the
        /// contact's collections. A contact with two emails and no phones or addresses yields six
        /// lines.
        /// </summary>
        private VCardContext CreateVCardContext(IVCardContact vCardContact)
        {
            var contentLineContexts = new List<ContentLineContext>
            {
                CreateFullNameContentLine(vCardContact),

                CreateNameContentLine(vCardContact),
                CreateBirthdayContentLine(vCardContact),
                CreateOrganizationContentLine(vCardContact)
            };

            contentLineContexts.AddRange(CreateEmailContentLines(vCardContact));
            contentLineContexts.AddRange(CreateTelephoneContentLines(vCardContact));
            contentLineContexts.AddRange(CreateAddressContentLines(vCardContact));

            return _vCardContextFactory.CreateVCardContext(contentLineContexts);
        }

        /// <summary>
        /// Group and parameters are passed as null. The unparser skips null children, so the line
        /// is written as FN followed by the value.
        /// </summary>
        private ContentLineContext CreateFullNameContentLine(IVCardContact vCardContact)
        {
            var nameContext = _vCardContextFactory.CreateNameContext(_vCardPropertyNameProvider.FullName);
            var textValueContext = _vCardContextFactory.CreateTextValueContext(vCardContact.FullName);
            return _vCardContextFactory.CreateContentLineContext(null, nameContext, null, textValueContext);
        }

        private ContentLineContext CreateNameContentLine(IVCardContact vCardContact)
        {
            var nameContext = _vCardContextFactory.CreateNameContext(_vCardPropertyNameProvider.Name);

            // Five components in the order family, given, additional, honorific prefix, honorific
            // suffix. Each is built from a one-element array, so every position holds a single
            // text and all five positions are always present.
            var listValueContext = _vCardContextFactory.CreateListValueContext(new List<ListComponentContext>
            {
                _vCardContextFactory.CreateListComponentContext(new[] { vCardContact.FamilyName }),
                _vCardContextFactory.CreateListComponentContext(new[] { vCardContact.GivenName }),
                _vCardContextFactory.CreateListComponentContext(new[] { vCardContact.AdditionalName }),
                _vCardContextFactory.CreateListComponentContext(new[] { vCardContact.HonorificPrefix }),
                _vCardContextFactory.CreateListComponentContext(new[] { vCardContact.HonorificSuffix }),
            });

            return _vCardContextFactory.CreateContentLineContext(null, nameContext, null, listValueContext);
        }

        private IEnumerable<ContentLineContext> CreateEmailContentLines(IVCardContact vCardContact)
        {
            // ToList builds all the lines at once, so the contact's Emails are enumerated a single
            // time here.
            return vCardContact.Emails.Select(CreateEmailContentLine).ToList();
        }

        private ContentLineContext CreateEmailContentLine(IVCardEmail vCardEmail)
        {
            var nameContext = _vCardContextFactory.CreateNameContext(_vCardPropertyNameProvider.Email);
            // One TYPE parameter derived from the email's property type.
            var parameterContext = CreateParametrers(vCardEmail);
            var textValueContext = _vCardContextFactory.CreateTextValueContext(vCardEmail.Address);

            return _vCardContextFactory.CreateContentLineContext(null, nameContext, parameterContext, textValueContext);
        }
        
        private IEnumerable<ContentLineContext> CreateTelephoneContentLines(IVCardContact vCardContact)
        {
            // Same eager pattern as emails, applied to Telephones.
            return vCardContact.Telephones.Select(CreateTelephoneContentLine).ToList();
        }

        private ContentLineContext CreateTelephoneContentLine(IVCardTelephone vCardTelephone)
        {
            var nameContext = _vCardContextFactory.CreateNameContext(_vCardPropertyNameProvider.Telephone);
            // Unlike for email and address, the TYPE list here also includes the telephone's own
            // types.
            var parameterContext = CreateTelephoneParameters(vCardTelephone);
            var textValueContext = _vCardContextFactory.CreateTextValueContext(vCardTelephone.Number);

            return _vCardContextFactory.CreateContentLineContext(null, nameContext, parameterContext, textValueContext);
        }

        private IEnumerable<ContentLineContext> CreateAddressContentLines(IVCardContact vCardContact)
        {
            return vCardContact.Addresses.Select(CreateAddressContentLine).ToList();
        }

        private ContentLineContext CreateAddressContentLine(IVCardAddress vCardAddress)
        {
            var nameContext = _vCardContextFactory.CreateNameContext(_vCardPropertyNameProvider.Address);
            var parameterContext = CreateParametrers(vCardAddress);

            // Seven components in the order post office box, extended address, street, locality,
            // region, postal code, country, each from a one-element array.
            var listValueContext = _vCardContextFactory.CreateListValueContext(new List<ListComponentContext>
            {
                _vCardContextFactory.CreateListComponentContext(new[] { vCardAddress.PostOfficeBox }),
                _vCardContextFactory.CreateListComponentContext(new[] { vCardAddress.ExtendedAddress }),
                _vCardContextFactory.CreateListComponentContext(new[] { vCardAddress.StreetAddress }),
                _vCardContextFactory.CreateListComponentContext(new[] { vCardAddress.Locality }),
                _vCardContextFactory.CreateListComponentContext(new[] { vCardAddress.Region }),
                _vCardContextFactory.CreateListComponentContext(new[] { vCardAddress.PostalCode }),
                _vCardContextFactory.CreateListComponentContext(new[] { vCardAddress.CountryName })
            });

            return _vCardContextFactory.CreateContentLineContext(null, nameContext, parameterContext, listValueContext);
        }

        private ContentLineContext CreateBirthdayContentLine(IVCardContact vCardContact)
        {
            var nameContext = _vCardContextFactory.CreateNameContext(_vCardPropertyNameProvider.Birthday);
            // Invariant culture keeps the digits and calendar independent of the machine's
            // settings, so the same date always gives the same eight characters.
            var textValueContext = _vCardContextFactory.CreateTextValueContext(vCardContact.Birthday.ToString(BirthdayFormat, CultureInfo.InvariantCulture));
            return _vCardContextFactory.CreateContentLineContext(null, nameContext, null, textValueContext);
        }

        private ContentLineContext CreateOrganizationContentLine(IVCardContact vCardContact)
        {
            var nameContext = _vCardContextFactory.CreateNameContext(_vCardPropertyNameProvider.Organization);
            var textValueContext = _vCardContextFactory.CreateTextValueContext(vCardContact.Organization);
            return _vCardContextFactory.CreateContentLineContext(null, nameContext, null, textValueContext);
        }

        /// <summary>
        /// Maps the property type to TYPE values: None gives an empty sequence, Work gives work and
        /// Home gives home. Any other enum value throws ArgumentOutOfRangeException, which
        /// propagates out of the tree build.
        /// </summary>
        private static IEnumerable<string> GetTypeParameterValue(IVCardProperty vCardProperty)
        {
            switch (vCardProperty.PropertyType)
            {
                case VCardPropertyType.None:
                    return Enumerable.Empty<string>();
                case VCardPropertyType.Work:
                    return new[] { "work" };
                case VCardPropertyType.Home:
                    return new[] { "home" };
                default:
                    throw new ArgumentOutOfRangeException("vCardProperty");
            }
        }

        private static IEnumerable<string> GetTelephoneTypeParameterValue(IVCardTelephone vCardTelephone)
        {
            var value = GetTypeParameterValue(vCardTelephone).ToList();
            // Each telephone type becomes its enum member name in lowercase and is appended after
            // the base value, so Work with a member named X gives work, x. A value with no defined
            // name gives null through the ?. operator and is still added.
            value.AddRange(vCardTelephone.TelephoneType.Select(t => Enum.GetName(typeof(VCardTelephoneType), t)?.ToLower()));
            return value;
        }
        
        private ParameterContext CreateTypeParmeter(IVCardProperty vCardProperty)
        {
            var typeParamenterValue = GetTypeParameterValue(vCardProperty);
            // The parameter is built even when the value list is empty, as it is for None.
            return _vCardContextFactory.CreateParameterContext("TYPE",
                _vCardContextFactory.CreateListComponentContext(typeParamenterValue));
        }

        private ParameterContext CreateTelephoneTypeParameter(IVCardTelephone vCardTelephone)
        {
            var typeParameterValue = GetTelephoneTypeParameterValue(vCardTelephone);
            return _vCardContextFactory.CreateParameterContext("TYPE",
                _vCardContextFactory.CreateListComponentContext(typeParameterValue));
        }

        private ParametersContext CreateParametrers(IVCardProperty vCardProperty)
        {
            // Each email or address line gets a parameters node holding exactly this one
            // parameter.
            return _vCardContextFactory.CreateParametersContext(new [] { CreateTypeParmeter(vCardProperty) });
        }

        private ParametersContext CreateTelephoneParameters(IVCardTelephone vCardTelephone)
        {
            return _vCardContextFactory.CreateParametersContext(new[] { CreateTelephoneTypeParameter(vCardTelephone) });
        }

        public IVCardContext CreateVCardParseTree(IEnumerable<IVCardContact> vCardContacts)
        {
            // Select is not materialized here. Each contact's VCardContext is built when the
            // resulting sequence is enumerated, and built again on every further enumeration.
            var vCardContactContextList = vCardContacts.Select(CreateVCardContext);
            return _vCardContextFactory.CreateVCardEntityContext(vCardContactContextList);
        }
    }
}
