/*
 * Declares getting and setting window long values as instance methods over User32.
 */
using System;

namespace Common.Adapter.User32
{
    public interface IUser32Dll
    {
        int GetWindowLong(IntPtr hWnd, int nIndex);
        int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
