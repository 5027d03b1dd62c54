/*
 * Exposes a Windows service's status and a bounded wait through IServiceController, delegating to
 * the ServiceController given at construction.
 */
using System;
using Updater.Common.Adapter;

namespace Updater.App.Adapter
{
	public class ServiceControllerAdapter : IServiceController
	{
		private readonly System.ServiceProcess.ServiceController _instance;

		public ServiceControllerAdapter(System.ServiceProcess.ServiceController instance)
		{
			_instance = instance;
		}

		public System.ServiceProcess.ServiceControllerStatus Status
		{
			get
			{
				return _instance.Status;
			}
		}

		/// <summary>
		/// Throws System.ServiceProcess.TimeoutException if the status is not reached within
		/// timeout.
		/// </summary>
		public void WaitForStatus(System.ServiceProcess.ServiceControllerStatus status, TimeSpan timeout)
		{
			_instance.WaitForStatus(status, timeout);
		}
	}
}
