/*
 * The three platform-neutral label kinds that Android and iOS contact labels are mapped to.
 */
namespace App.Core.BackupAndRestore.Contacts.Common
{
    public enum CommonLabelType
    {
        Custom,
        Work,
        Home
    }
}
