/*
 * Supplies the fixed command name serve:pririnor as the debug serve command.
 */
using App.Core.HubCommunication.LifetimeManagement.ProcessManagement;

namespace Pririnor.App.ProcessManagement
{
    public class ProcessCommandParameters : IProcessCommandParameters
    {
        public string DebugServeCommand => "serve:pririnor";

    } //class
}
