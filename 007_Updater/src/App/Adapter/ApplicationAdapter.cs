/*
 * Forwards the Windows Forms application calls and paths through the IApplication interface so
 * startup code can be swapped in tests.
 */
using Updater.App.Forms.Interfaces;

namespace Updater.App.Adapter
{
    public class ApplicationAdapter : IApplication
    {
        public void EnableVisualStyles()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
        }

        public void SetCompatibleTextRenderingDefault(bool defaultValue)
        {
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(defaultValue);
        }

        public void Run(IForm form)
        {
            // The IForm passed must really be a Windows Forms Form; any other implementation fails
            // this cast with InvalidCastException.
            System.Windows.Forms.Application.Run((System.Windows.Forms.Form)form);
        }

        public string UserAppDataPath()
        {
            return System.Windows.Forms.Application.UserAppDataPath;
        }

        public string StartupPath()
        {
            return System.Windows.Forms.Application.StartupPath;
        }
    }
}
