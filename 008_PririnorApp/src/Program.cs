/*
 * Starts the app: it builds the IoC container and publishes it through IoCContainer.Container
 * before any Resolve call, then resolves ISyncClientApp and runs it with the command-line
 * arguments.
 */
using System;
using Pririnor.App.Infrastructure;
using App.Core.App;
using Common.IoC;

namespace Pririnor.App
{
  public static class Program
  {
    [STAThread]
    public static void Main(string[] args)
    {
		var container = IoCConfig.BuildContainer();
	  IoCContainer.Container = container;
	          			
      ISyncClientApp bootstrap = IoCContainer.Resolve<ISyncClientApp>();

      bootstrap.Run(args);
    }
  }
}
