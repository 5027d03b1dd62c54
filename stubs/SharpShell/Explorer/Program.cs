// Explorer's part for the shell extensions of 010, and no more: it creates the extension classes,
// hands the context menu a selected file and the folder shown, asks for the menu, lists it, clicks
// one command, and asks each overlay handler for its icon, priority and whether it shows for the
// file and the folder. The answers come from the running app over WCF.
// Usage: Explorer.exe FILE FOLDER [COMMAND-ID]
using System;
using System.Collections.Generic;
using System.IO;
using Pririnor.ShellExtensions;
using SharpShell.Interop;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: Explorer.exe FILE FOLDER [COMMAND-ID]");
            return 2;
        }
        string file = Path.GetFullPath(args[0]), folder = Path.GetFullPath(args[1]);
        // Explorer's threads carry no WinForms synchronization context; with one (WinForms puts it
        // on the thread that creates the menu) Mono's WCF client now and then blocks a call until
        // its send timeout.
        System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;

        var contextMenu = new PririnorContextMenu();
        ((IShellExtInit)contextMenu).Initialize(folder, new[] { file });
        var menu = new List<string>();
        var commands = ((IContextMenu)contextMenu).QueryContextMenu(menu, 0);
        Console.WriteLine($"context menu for {file} in {folder}: {(commands > 0 ? "shows" : "does not show")}");
        menu.ForEach(line => Console.WriteLine("  " + line));
        if (commands > 0)
        {
            var command = args.Length > 2 ? uint.Parse(args[2]) : 0;
            var result = ((IContextMenu)contextMenu).InvokeCommand(command);
            Console.WriteLine($"clicked [{command}]: {(result == WinError.S_OK ? "done" : "no such command")}");
        }

        IShellIconOverlayIdentifier[] handlers =
        {
            new PririnorOverlayIconCheck(), new PririnorOverlayIconCheckCrypt(), new PririnorOverlayIconSync(),
            new PririnorOverlayIconSyncCrypt(), new PririnorOverlayIconError(), new PririnorOverlayIconErrorCrypt()
        };
        foreach (var handler in handlers)
        {
            handler.GetOverlayInfo(out var iconFile, out _);
            handler.GetPriority(out var priority);
            Console.WriteLine($"{handler.GetType().Name} (icon {iconFile}, priority {priority}):");
            foreach (var path in new[] { file, folder })
            {
                var attributes = Directory.Exists(path) ? FILE_ATTRIBUTE.FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE.FILE_ATTRIBUTE_NORMAL;
                Console.WriteLine($"  {path}: {(handler.IsMemberOf(path, attributes) == WinError.S_OK ? "shows" : "does not show")}");
            }
        }
        return 0;
    }
}
