/*
 * Holds a settable synchronization context used as the UI context.
 */
using Common.Adapter;

namespace App.Core.Services;

public interface IUiContext
{
    ISynchronizationContext Context { get; set; }
}
