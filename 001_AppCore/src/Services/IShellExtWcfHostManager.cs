/*
 * Starts and stops the shell-extension WCF server host.
 */
namespace App.Core.Services;

public interface IShellExtWcfHostManager
{
    void StartWcfServerHost();
    void StopWcfServerHost();
}
