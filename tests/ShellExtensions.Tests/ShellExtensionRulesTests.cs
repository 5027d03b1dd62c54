/*
 * Builds extensions through ExtensionFactory, pointed at an AppHost endpoint and a NamedProcess,
 * and checks the menus and overlays they produce from the host's answers. Menus are flattened to
 * texts and compared, and then every entry is clicked so the calls recorded by the host can be
 * compared, sorted, with the expected ones. Further cases cover a sync process that isn't running
 * and answers that are short or that fail. Each test gets its own host and temporary folder, and
 * Dispose releases both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ShellExtensions.Common;
using Xunit;

namespace ShellExtensions.Tests
{
    /// <summary>
    /// 011's rules for which menu entries a selection gets and which overlay a path gets, on the
    /// answers of an app host served over WCF.
    /// </summary>
    public class ShellExtensionRulesTests : IDisposable
    {
        /// <summary>
        /// Explorer's threads carry no WinForms synchronization context. Mono's WCF client blocks
        /// until its send timeout now and then when a call starts on a thread that has one, and
        /// WinForms installs one on the thread that creates the menu.
        /// </summary>
        static ShellExtensionRulesTests() => WindowsFormsSynchronizationContext.AutoInstall = false;

        /// <summary>
        /// A new host on a new port for each test, since xUnit creates one instance per test, so
        /// Calls always starts empty.
        /// </summary>
        private readonly AppHost _app = new AppHost();
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            _app.Dispose();
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Every call makes a new factory; running decides whether NamedProcess names this test
        /// process.
        /// </summary>
        private ExtensionFactory Factory(bool running = true) => new ExtensionFactory(new Resources(_app.Address), new NamedProcess(running));

        private static List<ToolStripItem> Entries(ContextMenuStrip menu)
        {
            // The menu must hold exactly one top-level item, or Single throws. The list puts that
            // item first and follows it with its submenu items.
            var top = (ToolStripMenuItem)menu.Items.Cast<ToolStripItem>().Single();
            return new List<ToolStripItem> { top }.Concat(top.DropDownItems.Cast<ToolStripItem>()).ToList();
        }

        /// <summary>
        /// Separators become "-" so the layout can be compared as a flat string array.
        /// </summary>
        private static string[] Texts(ContextMenuStrip menu) => Entries(menu).Select(e => e is ToolStripSeparator ? "-" : e.Text).ToArray();

        /// <summary>
        /// Skips the top item, which only opens the submenu, and skips separators, then clicks each
        /// remaining entry.
        /// </summary>
        private static void ClickAll(ContextMenuStrip menu) => Entries(menu).Skip(1).Where(e => !(e is ToolStripSeparator)).ToList().ForEach(e => e.PerformClick());

        [Fact]
        public void FolderSelectionGetsItsFlaggedEntriesAndIsCopiedWhereTheAppSays()
        {
            var folder = Directory.CreateDirectory(Path.Combine(_dir, "docs")).FullName;
            File.WriteAllText(Path.Combine(folder, "a.txt"), "content");
            _app.CopyDestination = Path.Combine(_dir, "synced", "docs");
            _app.Menu = (paths, folderPath) => new[] { true, true, true, false, true, false, true };
            var entry = Factory().ContextMenuEntry();

            // The host is asked again when the menu is built, which accounts for the two
            // CanShowMenu records below.
            Assert.True(entry.CanShowMenu(new[] { folder, "second" }, _dir));
            var menu = entry.CreateMenu(new[] { folder, "second" }, _dir);
            // The top item is "WlpName", and separators divide the entries into groups.
            Assert.Equal(new[] { "WlpName", "ContextMenu_CreateCryptContainer", "-", "ContextMenu_ShareFolder", "-", "Multifolder_Remove", "-",
                "ContextMenu_CopyToSyncFolder", "-", "ContextMenu_OpenSettings" }, Texts(menu));
            // Calls can arrive in any order, so the assertion below sorts them ordinally before
            // comparing.
            ClickAll(menu);

            // Container creation goes to the folder shown, every other entry to the first selected path.
            Assert.Equal(new[] { $"CanShowMenu {folder},second {_dir}", $"CanShowMenu {folder},second {_dir}", $"CreateCryptContainer {_dir}",
                $"GetCopyDestination {folder}", $"OpenCreateShare {folder}", "OpenSettings", $"RemoveMultifolder {folder}" },
                _app.WaitForCalls(7).OrderBy(c => c, StringComparer.Ordinal));
            // The copy can finish after the click returns, so wait up to ten seconds for the file
            // to appear in the destination folder.
            var copy = Path.Combine(_app.CopyDestination, "a.txt");
            System.Threading.SpinWait.SpinUntil(() => File.Exists(copy), 10000);
            Assert.Equal("content", File.ReadAllText(copy));
        }

        [Fact]
        public void FileSelectionGetsItsFlaggedEntriesAndTheirClicksReachTheApp()
        {
            var file = Path.Combine(_dir, "a.txt");
            _app.Menu = (paths, folderPath) => new[] { true, false, true, true, false, true, false };

            // CreateMenu asks the host by itself, which gives the single CanShowMenu record below.
            var menu = Factory().ContextMenuEntry().CreateMenu(new[] { file }, _dir);
            Assert.Equal(new[] { "WlpName", "ContextMenu_ShareFile", "-", "Share_extensions_Share_Edit", "Share_extensions_Share_Remove",
                "Share_extensions_Share_Copy_Link", "Share_extensions_Share_Send_email", "Share_extensions_Share_Open_in_web", "-",
                "Multifolder_Add", "-", "ContextMenu_OpenSettings" }, Texts(menu));
            ClickAll(menu);

            // Nine calls: the CanShowMenu from building the menu plus one per clicked entry, each
            // with the selected file as path except OpenSettings.
            Assert.Equal(new[] { $"AddMultifolder {file}", $"CanShowMenu {file} {_dir}", $"CopyShareLinkToClipboard {file}", $"OpenCreateShare {file}",
                $"OpenEditShare {file}", "OpenSettings", $"OpenShareInWebBrowser {file}", $"RemoveShare {file}", $"SendShareLinkViaEmail {file}" },
                _app.WaitForCalls(9).OrderBy(c => c, StringComparer.Ordinal));
        }

        [Fact]
        public void EachOverlayShowsWhereTheAppAnswersItsOwnQuestion()
        {
            var factory = Factory();
            // Each path answers true only to the question that pairs with it.
            _app.Shows = new[] { "CanShowInSyncIcon check", "CanShowInSyncIconForCrypt checkCrypt", "CanShowToSyncIcon sync",
                "CanShowToSyncIconForCrypt syncCrypt", "CanShowFailedIcon error", "CanShowFailedIconForCrypt errorCrypt" };
            var overlays = new Dictionary<string, Func<string, bool>>
            {
                ["check"] = factory.CreateOverlayIconCheckExtension().CanShowOverlay,
                ["checkCrypt"] = factory.CreateOverlayIconCheckCryptExtension().CanShowOverlay,
                ["sync"] = factory.CreateOverlayIconSyncExtension().CanShowOverlay,
                ["syncCrypt"] = factory.CreateOverlayIconSyncCryptExtension().CanShowOverlay,
                ["error"] = factory.CreateOverlayIconErrorExtension().CanShowOverlay,
                ["errorCrypt"] = factory.CreateOverlayIconErrorCryptExtension().CanShowOverlay
            };

            // Every overlay must be true exactly where the path equals its own key, so an overlay
            // asking another overlay's question would fail.
            foreach (var overlay in overlays)
                Assert.Equal(overlays.Keys.Select(path => path == overlay.Key), overlays.Keys.Select(overlay.Value));
        }

        [Fact]
        public void NothingShowsAndTheAppIsNotAskedWhileTheSyncProcessIsNotRunning()
        {
            // The factory sees no sync process, so nothing should contact the host, which the
            // empty Calls confirms.
            var factory = Factory(running: false);
            _app.Menu = (paths, folderPath) => Enumerable.Repeat(true, 7).ToArray();
            _app.Shows = new[] { "CanShowInSyncIcon " + _dir };

            Assert.False(factory.ContextMenuEntry().CanShowMenu(new[] { _dir }, _dir));
            // Even then the menu keeps its top item and the settings entry.
            Assert.Equal(new[] { "WlpName", "ContextMenu_OpenSettings" }, Texts(factory.ContextMenuEntry().CreateMenu(new[] { _dir }, _dir)));
            Assert.False(factory.CreateOverlayIconCheckExtension().CanShowOverlay(_dir));
            Assert.Empty(_app.Calls);
        }

        [Fact]
        public void AShortOrFailedAnswerHidesMenuAndOverlay()
        {
            // Three flags instead of seven make a short answer.
            _app.Menu = (paths, folderPath) => new[] { true, true, true };

            Assert.False(Factory().ContextMenuEntry().CanShowMenu(new[] { _dir }, _dir));
            // The host throws for "fault", and the overlay reports false instead of passing the
            // exception on.
            Assert.False(Factory().CreateOverlayIconSyncExtension().CanShowOverlay("fault"));
            // Both questions did reach the host, so what hid the menu and the overlay was the
            // answers, not skipped calls.
            Assert.Equal(2, _app.WaitForCalls(2).Length);
        }
    }
}
