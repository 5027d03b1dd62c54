// Stands in for the Windows.Common adapter interface IClipboard (the Windows desktop adapters are not here).
namespace Windows.Common.Adapter.Clipboard;

public interface IClipboard
{
    void SetText(string text);
}
