/*
 * Imports uxtheme SetWindowTheme with Unicode strings; ExactSpelling makes the runtime bind to
 * that exact export name without trying A or W suffixes.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.Adapter.Uxtheme
{
    public class UxthemeDll
    {
        // ReSharper disable InconsistentNaming
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Int32 SetWindowTheme(IntPtr hwnd, String pszSubAppName, String pszSubIdList);
        // ReSharper restore InconsistentNaming
    }
}
