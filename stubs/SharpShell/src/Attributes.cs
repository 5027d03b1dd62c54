// Stands in for SharpShell's SharpShell.Attributes (COMServerAssociationAttribute, AssociationType):
// on Windows they name the registry classes a server is registered for. Nothing registers servers
// here, so the attribute only marks the class.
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
        public COMServerAssociationAttribute(AssociationType associationType) { }
    }
}
