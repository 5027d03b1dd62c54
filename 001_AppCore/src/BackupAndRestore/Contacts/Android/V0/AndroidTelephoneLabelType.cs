/*
 * Telephone label kinds in Android V0 contact data. There are 21 of them against three
 * CommonLabelType values, so mapping to the common type must give many of these the same result.
 */
namespace App.Core.BackupAndRestore.Contacts.Android.V0
{
    public enum AndroidTelephoneLabelType
    {
        Custom,
        Home,
        Mobile,
        Work,
        FaxWork,
        FaxHome,
        Pager,
        Other,
        Callback,
        Car,
        CompanyMain,
        Isdn,
        Main,
        OtherFax,
        Radio,
        Telex,
        TtyTdd,
        WorkMobile,
        WorkPager,
        Assistant,
        Mms
    }
}
