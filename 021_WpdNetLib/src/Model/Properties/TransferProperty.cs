/*
 * Builds a new property key struct on each call, holding one fixed format id and pid 0, separate
 * from the wrapper classes.
 */
using PortableDeviceApiLib;

namespace WpdNet.Lib.Model.Properties
{
    public static class TransferProperty
    {
        public static _tagpropertykey Create()
        {
            var propertyKey = new _tagpropertykey
            {
                fmtid = new System.Guid(0xe81e79be, 0x34f0, 0x41bf, 0xb5, 0x3f, 0xf1, 0xa0, 0x6a, 0xe8, 0x78, 0x42),
                pid = 0
            };

            return propertyKey;
        }
    }
}
