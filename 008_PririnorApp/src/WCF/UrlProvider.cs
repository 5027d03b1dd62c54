/*
 * Builds localhost addresses on two fixed ports, one for the shell-extension host and one for
 * cross-app calls, with the app name embedded in each endpoint path.
 */
namespace Pririnor.App.WCF
{
    public class UrlProvider : WCFClient.IUrlProvider
    {
        private const string PortShellExt = "49151";
        private const string PortCrossApp = "24575";

        public string ShellExtBaseUri()
        {
            return $"http://localhost:{PortShellExt}/";
        }

        public Uri ShellExtEndpointUri(string appName)
        {
            return new Uri($"http://localhost:{PortShellExt}/ShellExt{appName}WCFPipe");
        }

        public string CrossAppBaseUri()
        {
            return $"http://localhost:{PortCrossApp}";
        }

        public Uri CrossAppEndpointUri(string appName)
        {
            return new Uri($"http://localhost:{PortCrossApp}/CrossApp{appName}WCFPipe");
        }
    }
}
