/*
 * Forwards each window long call unchanged to the User32Dll imports, letting callers depend on
 * IUser32Dll instead of static methods.
 */
namespace Common.Adapter.User32
{
    public class User32Adapter : IUser32Dll
    {
        public int GetWindowLong(System.IntPtr hWnd, int nIndex)
        {
            return User32Dll.GetWindowLong(hWnd, nIndex);
        }

        public int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong)
        {
            return User32Dll.SetWindowLong(hWnd, nIndex, dwNewLong);
        }
    }
}
