// Stands in for the Windows.Common adapter interface IThreadExceptionMessageBox (the Windows desktop adapters are not here).
namespace Windows.Common.Adapter.ThreadExceptionMessageBox;

/// <summary>
/// The dialog for an exception that escaped the message loop. It answers Ignore to go on with the
/// app or Abort to quit it.
/// </summary>
public interface IThreadExceptionMessageBox
{
    DialogResult Show(Exception exception);
}
