/*
 * RunInstaller lets installation tools pick this class up; its designer part sets up a LocalSystem
 * service.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace Pririnor.Updater.MaintenanceService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
