/*
 * Blocks the calling thread for the given milliseconds, behind an interface.
 */
using System.Threading;
using Updater.Common.Adapter;

namespace Updater.App.Adapter
{
	public class ThreadAdapter : IThread
	{
		public void Sleep(int millisecondsTimeout)
		{
			Thread.Sleep(millisecondsTimeout);
		}
	}
}
