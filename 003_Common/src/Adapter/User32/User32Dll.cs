/*
 * Declares the user32 GetWindowLong and SetWindowLong imports with 32-bit values.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.Adapter.User32
{
    public class User32Dll
    {
        // ReSharper disable InconsistentNaming
        [DllImport("user32", EntryPoint = "GetWindowLong")]
        public static extern Int32 GetWindowLong(IntPtr hWnd, Int32 nIndex);

        /// <summary>
        /// SetWindowLong returns the previous value it replaced, as the Win32 function does.
        /// </summary>
        [DllImport("user32", EntryPoint = "SetWindowLong")]
        public static extern Int32 SetWindowLong(IntPtr hWnd, Int32 nIndex, Int32 dwNewLong);
        // ReSharper restore InconsistentNaming
    }
}
