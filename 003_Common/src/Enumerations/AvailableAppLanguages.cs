/*
 * Languages the app can be set to; System is 0, the default.
 */
namespace Common.Enumerations
{
    public enum AvailableAppLanguages
    {
        System,
        De,
        En,
        Pt,
        Fr,
        Es,
        Nl,
        Tr,
        Sv
    }
}
