/*
 * Builds the web application that hosts the WcfHost service for shell extensions, listening on the
 * URL provider's shell-extension base address.
 */
using App.Core.Services;
using CoreWCF.Configuration;

namespace Pririnor.App.WCF
{
    public class ShellExtHost : IShellExtHost
    {
        private readonly IWebApplicationHostFactory _webApplicationHostFactory;
        private readonly WCFClient.IUrlProvider _urlProvider;
        public ShellExtHost(IWebApplicationHostFactory webApplicationHostFactory, WCFClient.IUrlProvider urlProvider)
        {
            _webApplicationHostFactory = webApplicationHostFactory;
            _urlProvider               = urlProvider;
        }

        public Microsoft.AspNetCore.Builder.WebApplication CreateNew(string shellExtensionsPipeName)
        {
            var webApplication = _webApplicationHostFactory.CreateShellExtensionHost(_urlProvider.ShellExtBaseUri());
            webApplication.UseServiceModel(builder =>
                {
                    builder.AddService<Pririnor.App.Wcf.WcfHost>();
                    builder.AddServiceEndpoint<Pririnor.App.Wcf.WcfHost, WCFClient.IWcfHost>(new CoreWCF.BasicHttpBinding(),
                        _urlProvider.ShellExtEndpointUri(shellExtensionsPipeName));
                }
            );
            return webApplication;
        }

    }
}
