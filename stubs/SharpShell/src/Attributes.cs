// Stands in for SharpShell's SharpShell.Attributes (COMServerAssociationAttribute, AssociationType):
// on Windows they name the registry classes a server is registered for. Nothing registers here;
// the attribute only records what it was given.
using System;

namespace SharpShell.Attributes
{
    public enum AssociationType
    {
        Directory,
        AllFiles,
        DirectoryBackground
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType, params string[] associations)
        {
            AssociationType = associationType;
            Associations = associations;
        }

        public AssociationType AssociationType { get; }
        public string[] Associations { get; }
    }
}
