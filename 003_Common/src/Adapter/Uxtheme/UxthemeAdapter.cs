/*
 * Passes SetWindowTheme arguments unchanged to the uxtheme import and returns its result code.
 */
namespace Common.Adapter.Uxtheme
{
    public class UxthemeAdapter : IUxthemeDll
    {
        public int SetWindowTheme(System.IntPtr hwnd, string pszSubAppName, string pszSubIdList)
        {
            return UxthemeDll.SetWindowTheme(hwnd, pszSubAppName, pszSubIdList);
        }
    }
}
