// Stands in for the WinForms Clipboard: the text is handed to the desktop's clipboard tool
// (clip on Windows, pbcopy on macOS, wl-copy, xclip or xsel on Linux), the first one found.
using System.Diagnostics;
using NLog;

namespace Windows.Common.Adapter.Clipboard;

public class ClipboardAdapter : IClipboard
{
    private static readonly (string File, string Arguments)[] Tools =
    [
        ("clip.exe", ""), ("pbcopy", ""), ("wl-copy", ""), ("xclip", "-selection clipboard"), ("xsel", "--clipboard --input")
    ];

    public void SetText(string text)
    {
        var tool = Tools.FirstOrDefault(t => FindOnPath(t.File) != null);
        if (tool.File == null)
        {
            throw new InvalidOperationException("No clipboard tool found on PATH (clip, pbcopy, wl-copy, xclip, xsel).");
        }

        using var process = Process.Start(new ProcessStartInfo(FindOnPath(tool.File), tool.Arguments)
        {
            RedirectStandardInput = true,
            UseShellExecute = false
        })!;
        process.StandardInput.Write(text);
        process.StandardInput.Close();
        process.WaitForExit();
        LogManager.GetLogger("Windows.Common").Debug("Text copied to the clipboard through {0}", tool.File);
    }

    private static string FindOnPath(string file) =>
        (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
        .Select(dir => Path.Combine(dir, file)).FirstOrDefault(File.Exists);
}
