/*
 * Windows service wrapper whose start and stop events open and close the hosted endpoint through
 * the injected host controller.
 */
using System.ServiceProcess;
using Updater.Core.MaintenanceService.Services;

namespace Pririnor.Updater.MaintenanceService
{
    public class PririnorUpdateService : ServiceBase
    {
        private readonly IServiceHostController _serviceHostController;
        private System.ComponentModel.IContainer components;

        public PririnorUpdateService(IServiceHostController serviceHostController)
        {
            _serviceHostController = serviceHostController;
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // Initialize must run before Open, because Open uses the host object that Initialize
            // creates.
            _serviceHostController.Initialize();
            _serviceHostController.Open();
        }
        protected override void OnStop()
        {
            _serviceHostController.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the runtime ServiceName and creates the component container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "PririnorUpdateService";
        }
    }
}
