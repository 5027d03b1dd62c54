/*
 * Email label kinds as they occur in Android V0 contact data.
 */
namespace App.Core.BackupAndRestore.Contacts.Android.V0
{
    public enum AndroidEmailLabelType
    {
        Custom,
        Home,
        Work,
        Other,
        Mobile
    }
}
