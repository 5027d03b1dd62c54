/*
 * Shared fallback strings and two format ids: device property classes set FormatId from
 * DevicePropertyId, item property classes from DeviceItemPropertyId.
 */
using System;

namespace WpdNet.Lib.Misc
{
    public static class Constants
    {
        public const string DefaultDeviceName = "DEVICE";

        public const string UnknownString = "UNKNOWN";

        public static readonly Guid DevicePropertyId = new Guid("26d4979a-e643-4626-9e2b-736dc0c92fdc");

        public static readonly Guid DeviceItemPropertyId = new Guid("ef6b490d-5cd8-437a-affc-da8b60ee4a3c");
    }
}
