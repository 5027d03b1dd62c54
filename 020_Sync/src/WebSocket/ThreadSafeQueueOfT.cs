namespace Sync.WebSocket;

/// <summary>
/// A queue that several threads may fill and drain at once.
/// </summary>
public class ThreadSafeQueue<T>
{
    private readonly Queue<T> _items = new();

    public void Enqueue(T item)
    {
        lock (_items) _items.Enqueue(item);
    }

    public bool TryDequeue(out T item)
    {
        lock (_items) return _items.TryDequeue(out item);
    }
}
