/*
 * Reads and sets the calling thread's UI culture, which .NET resource lookups use by default,
 * through an interface.
 */
using System.Globalization;
using System.Threading;

namespace Updater.App.Adapter.CurrentThread
{
	public class CurrentThreadAdapter : ICurrentThread
	{
		public CultureInfo CurrentUICulture
		{
			get
			{
				return Thread.CurrentThread.CurrentUICulture;
			}
			set
			{
				Thread.CurrentThread.CurrentUICulture = value;
			}
		}
	}
}
