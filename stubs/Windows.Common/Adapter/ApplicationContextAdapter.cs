// Stands in for the WinForms ApplicationContext: ExitThread tells the loop running on it to end.
namespace Windows.Common.Adapter;

public class ApplicationContextAdapter : IApplicationContext
{
    public event EventHandler ThreadExit;

    public void ExitThread() => ThreadExit?.Invoke(this, EventArgs.Empty);
}
