namespace Windows.Common.Adapter.Clipboard;

public interface IClipboard
{
    void SetText(string text);
}
