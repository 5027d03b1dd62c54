/*
 * Supplies the fixed property names that the parse-tree factory writes as each content line's
 * name: FN, N, BDAY, ADR, EMAIL, TEL and ORG. Each getter returns a constant, so every call yields
 * the same string.
 */
namespace App.Core.BackupAndRestore.VCard.Unparser
{
    public class VCardPropertyNameProvider : IVCardPropertyNameProvider
    {
        public string FullName
        {
            get { return "FN"; }
        }

        public string Name
        {
            get { return "N"; }
        }

        public string Birthday
        {
            get { return "BDAY"; }
        }

        public string Address
        {
            get { return "ADR"; }
        }

        public string Email
        {
            get { return "EMAIL"; }
        }

        public string Telephone
        {
            get { return "TEL"; }
        }

        public string Organization
        {
            get { return "ORG"; }
        }
    }
}
