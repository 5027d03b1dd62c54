/*
 * Holds a settable synchronization context exposed through the IUiContext interface.
 */
using Common.Adapter;

namespace App.Core.Services;

public class UiContext : IUiContext
{
	public ISynchronizationContext Context { get; set; }
}
