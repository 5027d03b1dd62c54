using Updater.App.Forms.Interfaces;

namespace Updater.App.Adapter
{
    /// <summary>
    /// The Windows Forms application calls the updater makes.
    /// </summary>
    public interface IApplication
    {
        void EnableVisualStyles();
        void SetCompatibleTextRenderingDefault(bool defaultValue);
        void Run(IForm form);
        string UserAppDataPath();
        string StartupPath();
    }
}
