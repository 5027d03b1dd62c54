/*
 * Shorthand for the generic ThreadSafeQueue with object as its item type.
 */
namespace Sync.WebSocket;

public class ThreadSafeQueue : ThreadSafeQueue<object>
{
}
