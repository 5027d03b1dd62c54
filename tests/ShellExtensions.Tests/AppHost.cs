/*
 * Hosts the app side of the shell extensions' WCF contract inside the test process, so the
 * extension code talks to it as it would to the app. A test creates an AppHost first, which opens
 * the endpoint, and hands Address to Resources so the extensions connect to it. It then sets
 * Shows, Menu or CopyDestination to choose the answers and reads Calls or WaitForCalls to see what
 * arrived. Resources supplies menu texts equal to their property names, and NamedProcess decides
 * whether the extensions see the sync process running.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using ShellExtensions.Common;
using ShellExtensions.Common.Services;

namespace ShellExtensions.Tests
{
    /// <summary>
    /// The app's side of IWcfHost for the tests, served by a ServiceHost over BasicHttpBinding on a
    /// free loopback port. Overlay checks answer true for the "operation path" pairs in Shows; every
    /// call is recorded as "operation path".
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class AppHost : IWcfHost, IDisposable
    {
        /// <summary>
        /// Wraps this very instance. It is opened in the constructor and closed by Dispose.
        /// </summary>
        private readonly ServiceHost _host;
        /// <summary>
        /// Concurrent because ConcurrencyMode.Multiple lets WCF run calls on several threads at
        /// once while the test thread reads the queue.
        /// </summary>
        public readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();
        /// <summary>
        /// Holds "operation path" entries; while it is empty every overlay check answers false.
        /// </summary>
        public string[] Shows = new string[0];
        /// <summary>
        /// The default answer is seven false flags; tests replace it to flag menu entries or to
        /// return a short array.
        /// </summary>
        public Func<string[], string, bool[]> Menu = (paths, folder) => new bool[7];
        /// <summary>
        /// Returned by GetCopyDestination; it stays null until a test sets it.
        /// </summary>
        public string CopyDestination;

        public AppHost()
        {
            // Port 0 makes the OS pick a free loopback port. The port is read, then the listener
            // is released so the ServiceHost can listen on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Address = $"http://localhost:{port}/ShellExtTestWCFPipe";
            // Passing an object to ServiceHost requires InstanceContextMode.Single, which the
            // attribute gives, so every call reaches this object and its fields.
            _host = new ServiceHost(this);
            _host.AddServiceEndpoint(typeof(IWcfHost), new BasicHttpBinding(), Address);
            _host.Open();
        }

        public string Address { get; }

        /// <summary>One-way calls reach the host after the client returns, so wait for them.</summary>
        public string[] WaitForCalls(int count)
        {
            // Gives up after ten seconds and returns whatever has arrived, so a missing call fails
            // the caller's assertion instead of hanging the test.
            SpinWait.SpinUntil(() => Calls.Count >= count, 10000);
            return Calls.ToArray();
        }

        public void Dispose() => _host.Close();

        private bool Ask(string operation, string path)
        {
            // The call is recorded before the exception below, so a failed check still counts
            // toward WaitForCalls.
            Calls.Enqueue(operation + " " + path);
            // Throwing here makes the client's call fail, which lets a test see how an extension
            // treats an exception in place of an answer.
            if (path == "fault") throw new InvalidOperationException(path);
            // For example, Shows containing "CanShowInSyncIcon check" makes
            // CanShowInSyncIcon("check") true and every other question about "check" false.
            return Shows.Contains(operation + " " + path);
        }

        /// <summary>
        /// Trim drops the trailing space when the path is empty, so OpenSettings is recorded as
        /// just "OpenSettings".
        /// </summary>
        private void Do(string operation, string path) => Calls.Enqueue((operation + " " + path).Trim());

        public bool CanShowToSyncIcon(string path) => Ask(nameof(CanShowToSyncIcon), path);
        public bool CanShowToSyncIconForCrypt(string path) => Ask(nameof(CanShowToSyncIconForCrypt), path);
        public bool CanShowInSyncIcon(string path) => Ask(nameof(CanShowInSyncIcon), path);
        public bool CanShowInSyncIconForCrypt(string path) => Ask(nameof(CanShowInSyncIconForCrypt), path);
        public bool CanShowFailedIcon(string path) => Ask(nameof(CanShowFailedIcon), path);
        public bool CanShowFailedIconForCrypt(string path) => Ask(nameof(CanShowFailedIconForCrypt), path);
        public void OpenEditShare(string path) => Do(nameof(OpenEditShare), path);
        public void OpenCreateShare(string path) => Do(nameof(OpenCreateShare), path);
        public void RemoveShare(string path) => Do(nameof(RemoveShare), path);
        public void SendShareLinkViaEmail(string path) => Do(nameof(SendShareLinkViaEmail), path);
        public void CopyShareLinkToClipboard(string path) => Do(nameof(CopyShareLinkToClipboard), path);
        public void OpenShareInWebBrowser(string path) => Do(nameof(OpenShareInWebBrowser), path);
        public void OpenSendMailDialog(string path) => Do(nameof(OpenSendMailDialog), path);
        public void CreateCryptContainer(string folderPath) => Do(nameof(CreateCryptContainer), folderPath);
        public void OpenSettings() => Do(nameof(OpenSettings), "");
        public void AddMultifolder(string folderPath) => Do(nameof(AddMultifolder), folderPath);
        public void RemoveMultifolder(string selectedPath) => Do(nameof(RemoveMultifolder), selectedPath);
        public void CopyToSyncFolder(string path) => Do(nameof(CopyToSyncFolder), path);

        public string GetCopyDestination(string path)
        {
            Do(nameof(GetCopyDestination), path);
            return CopyDestination;
        }

        public bool[] CanShowMenu(string[] selectedPaths, string folderPath)
        {
            // Recorded as the comma-joined selection, a space, then the folder, for example
            // "CanShowMenu a,b folder".
            Do(nameof(CanShowMenu), string.Join(",", selectedPaths) + " " + folderPath);
            return Menu(selectedPaths, folderPath);
        }
    }

    /// <summary>Menu texts are their resource names; the endpoint is the test host's.</summary>
    public class Resources : IResourcesProvider
    {
        /// <summary>
        /// The pipe name is the host's endpoint address, which the tests pass in as
        /// AppHost.Address.
        /// </summary>
        public Resources(string pipeName) => PipeName = pipeName;
        public string PipeName { get; }
        /// <summary>
        /// Each text is its own property name, so menu assertions compare against those names.
        /// </summary>
        public string ContextMenu_CopyToSyncFolder => nameof(ContextMenu_CopyToSyncFolder);
        public string ContextMenu_ShareFolder => nameof(ContextMenu_ShareFolder);
        public string ContextMenu_ShareFile => nameof(ContextMenu_ShareFile);
        public string ContextMenu_OpenSettings => nameof(ContextMenu_OpenSettings);
        /// <summary>
        /// Images and icons are null; the tests look only at texts and calls.
        /// </summary>
        public Image Context_menu_icon => null;
        public Image Multifodler_icon => null;
        public Icon Icon_check => null;
        public Icon Icon_check_crypt => null;
        public Icon Error => null;
        public Icon Error_crypt => null;
        public Icon Sync => null;
        public Icon Sync_crypt => null;
        public string Share_extensions_Share_Copy_Link => nameof(Share_extensions_Share_Copy_Link);
        public string Share_extensions_Share_Send_email => nameof(Share_extensions_Share_Send_email);
        public string Share_extensions_Share_Open_in_web => nameof(Share_extensions_Share_Open_in_web);
        public string Share_extensions_Share_Edit => nameof(Share_extensions_Share_Edit);
        public string Share_extensions_Share_Remove => nameof(Share_extensions_Share_Remove);
        public string ContextMenu_CreateCryptContainer => nameof(ContextMenu_CreateCryptContainer);
        public string Multifolder_Remove => nameof(Multifolder_Remove);
        public string Multifolder_Add => nameof(Multifolder_Add);
        public string WlpName => nameof(WlpName);
    }

    /// <summary>The sync process the extensions look for: this test process, or a name nothing runs under.</summary>
    public class NamedProcess : SyncProcess
    {
        /// <summary>
        /// When running, this takes the current process's name, so the extensions find this test
        /// process; otherwise it takes a name no process uses.
        /// </summary>
        public NamedProcess(bool running) : base(running ? Process.GetCurrentProcess().ProcessName : "no-such-sync-process") { }
    }
}
