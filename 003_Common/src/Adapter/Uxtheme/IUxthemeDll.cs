/*
 * Declares setting a window's visual theme through subapp and id-list names.
 */
using System;

namespace Common.Adapter.Uxtheme
{
    public interface IUxthemeDll
    {
        Int32 SetWindowTheme(IntPtr hwnd, String pszSubAppName, String pszSubIdList);
    }
}
