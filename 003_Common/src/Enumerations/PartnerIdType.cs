/*
 * Partner id kinds, numbered from 0 in declaration order.
 */
namespace Common.Enumerations
{
    public enum PartnerIdType : int
    {
        ALMELIA,
        SELROLIASchutzpaket
    }
}
