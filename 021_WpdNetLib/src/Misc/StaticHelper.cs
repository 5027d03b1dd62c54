/*
 * Null-tolerant content type checks. A null property makes the ?. access yield null, which never
 * equals an enum value, so both methods return false.
 */
using WpdNet.Lib.Model.Properties;

namespace WpdNet.Lib.Misc
{
    public static class StaticHelper
    {
        public static bool IsContentTypeFunctionalObject(ContentTypeProperty contentType)
        {
            return contentType?.Type == ItemContentType.FunctionalObject;
        }

        public static bool IsContentTypeFunctionalObjectOrFolder(ContentTypeProperty contentType)
        {
            return contentType?.Type == ItemContentType.FunctionalObject || contentType?.Type == ItemContentType.Folder;
        }
    }
}
