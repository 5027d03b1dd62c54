// Stands in for the Windows.Common adapter interface IMessageBox (the Windows desktop adapters are not here).
namespace Windows.Common.Adapter;

/// <summary>
/// A modal message box; the answer is the button its user chose.
/// </summary>
public interface IMessageBox
{
    DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
}
