/*
 * Creates or opens a named system mutex and reports whether this call created it.
 */
using System.Threading;

namespace Updater.Common.Adapter
{
  public class MutexAdapter : IMutex
  {
    private Mutex _mutex;

    #region IMutex Implementation

    public IMutex Create(bool initiallyOwned, string name)
    {
      bool createdNew;
      this._mutex = new Mutex(initiallyOwned, name, out createdNew);
      // A null result means a mutex of that name already existed; _mutex still holds it until
      // Close.
      return (createdNew) ? this : null;
    }

    public void Close()
    {
      // Close can run repeatedly because the field is cleared after closing.
      this._mutex?.Close();
      _mutex = null;
    }

    #endregion
  }
}
