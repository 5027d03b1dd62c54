/*
 * Exposes a single read-only string property.
 */
namespace App.Core.HubCommunication.LifetimeManagement.ProcessManagement
{
    public interface IProcessCommandParameters
    {
        string DebugServeCommand { get; }
    }
}
