/*
 * Constant label texts for the home, work and mobile labels used with iOS V0 contacts.
 */
namespace App.Core.BackupAndRestore.Contacts.IOS.V0
{
    public static class IosLabels
    {
        public const string LabelTextHome = "_$!<Home>!$_";
        public const string LabelTextWork = "_$!<Work>!$_";
        public const string LabelTextMobile = "_$!<Mobile>!$_";
    }
}
