/*
 * Client side of IWcfHost that forwards each call over a WCF channel, but only while the sync
 * application's process is running. Every member except CopyToSyncFolder goes through a
 * RunInternal overload. That overload checks the process, makes sure the shared static channel is
 * usable, and runs the call with exceptions swallowed. Callers therefore get a fixed fallback
 * instead of an error: false, seven false flags, an empty string, or nothing sent.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using ShellExtensions.Common.Adapter;
using ShellExtensions.Common.Services;

namespace ShellExtensions.Common
{
    public class WcfClient : IWcfHost
    {
        /// <summary>
        /// Static, so every instance shares the last channel created, and each call makes sure it
        /// is usable before use.
        /// </summary>
        private static IWcfHost _channel;
        /// <summary>
        /// Paired with _channel: the channel is created from this factory, and the old factory is
        /// aborted whenever the pair is rebuilt.
        /// </summary>
        private static ChannelFactory<IWcfHost> _factory;
        private readonly string _pipeName;
        private readonly ISyncProcess _syncProcess;

        public WcfClient(string pipeName,ISyncProcess syncProcess)
        {
            _pipeName = pipeName;
            _syncProcess = syncProcess;
        }

        public bool CanShowToSyncIcon(string path)
        {
            // The lambda reads _channel only when it runs, which is after InitializeChannel has
            // set it.
            return RunInternal(() => _channel.CanShowToSyncIcon(path));
        }

        public bool CanShowToSyncIconForCrypt(string path)
        {
            return RunInternal(() => _channel.CanShowToSyncIconForCrypt(path));
        }

        public bool CanShowInSyncIcon(string path)
        {
            return RunInternal(() => _channel.CanShowInSyncIcon(path));
        }

        public bool CanShowInSyncIconForCrypt(string path)
        {
            return RunInternal(() => _channel.CanShowInSyncIconForCrypt(path));
        }

        public bool CanShowFailedIcon(string path)
        {
            return RunInternal(() => _channel.CanShowFailedIcon(path));
        }

        public bool CanShowFailedIconForCrypt(string path)
        {
            return RunInternal(() => _channel.CanShowFailedIconForCrypt(path));
        }

        public void OpenEditShare(string path)
        {
            RunInternal(() =>_channel.OpenEditShare(path));
        }

        public void OpenCreateShare(string path)
        {
            RunInternal(() => _channel.OpenCreateShare(path));
        }

        public void RemoveShare(string path)
        {
            RunInternal(() => _channel.RemoveShare(path));
        }

        public void SendShareLinkViaEmail(string path)
        {
            RunInternal(() => _channel.SendShareLinkViaEmail(path));
        }

        public void CopyShareLinkToClipboard(string path)
        {
            RunInternal(() => _channel.CopyShareLinkToClipboard(path));
        }

        public void OpenShareInWebBrowser(string path)
        {
            RunInternal(() => _channel.OpenShareInWebBrowser(path));
        }

        public void OpenSendMailDialog(string path)
        {
            RunInternal(() => _channel.OpenSendMailDialog(path));
        }

        /// <summary>
        /// Empty string when the process is stopped or the call fails.
        /// </summary>
        public string GetCopyDestination(string path)
        {
            return RunInternal(() => _channel.GetCopyDestination(path));
        }

        public void CreateCryptContainer(string folderPath)
        {
            RunInternal(() => _channel.CreateCryptContainer(folderPath));
        }


        public void OpenSettings()
        {
            RunInternal(() => _channel.OpenSettings());
        }

        public void AddMultifolder(string folderPath)
        {
            RunInternal(() => _channel.AddMultifolder(folderPath));
        }

        public void RemoveMultifolder(string selectedPath)
        {
            RunInternal(() => _channel.RemoveMultifolder(selectedPath));
        }

        public bool[] CanShowMenu(string[] selectedPaths, string folderPath)
        {
            // The fallback array has seven elements, so every index ContextMenuEntry reads exists.
            return RunInternal(() => _channel.CanShowMenu(selectedPaths, folderPath));
        }

        public void CopyToSyncFolder(string path)
        {
            // Runs on a thread-pool task and returns at once. The host supplies the destination
            // through the shared channel as the last InitializeChannel left it, and the copy then
            // runs locally.
            Task.Run(() =>
            {
                var destinationPath = _channel.GetCopyDestination(path);
                var copyExtensionService = new CopyExtensionService(new FileAdapter(), new FileSystemAdapter());
                copyExtensionService.CopyToSyncFolder(path, destinationPath);
            });
        }

        /// <summary>
        /// Assigns result only on success. After an exception the caller's preset value stays,
        /// which is how each RunInternal produces its fallback.
        /// </summary>
        private void Try<T>(Func<T> func, ref T result)
        {
            try
            {
                result = func.Invoke();
            }
            catch (Exception) { }
        }

        private void Try(Action func)
        {
            try
            {
                func.Invoke();
            }
            catch (Exception) { }
        }

        private bool RunInternal(Func<bool> function)
        {
            // The process check and the channel setup run outside Try, so exceptions from them
            // reach the caller; only the remote call itself is guarded.
            if (!(_syncProcess.IsRunning()))
            {
                return false;
            }
            bool result = false;
            InitializeChannel();
            Try(function, ref result);
            return result;
        }

        private bool[] RunInternal(Func<bool[]> function)
        {
            // Preset to seven false flags and returned as they are when the process is stopped or
            // the call throws. Example: host unreachable, so ContextMenuEntry sees ShowContextMenu
            // as false.
            bool[]result = new bool[7];
            if (!(_syncProcess.IsRunning()))
            {
                return result;
            }
            InitializeChannel();
            Try(function, ref result);
            return result;
        }

        private string RunInternal(Func<string> function)
        {
            string result = string.Empty;
            if (!(_syncProcess.IsRunning()))
            {
                return result;
            }
            InitializeChannel();
            Try(function, ref result);
            return result;
        }

        private void RunInternal(Action function)
        {
            if (!(_syncProcess.IsRunning()))
            {
                return;
            }
            InitializeChannel();
            Try(function);
        }


        /// <summary>
        /// Reuses the current factory and channel while they are usable for this address, else builds
        /// new ones over a basic HTTP binding, with the pipe name used as the endpoint address.
        /// </summary>
        void InitializeChannel()
        {
            var pipeBinding = new BasicHttpBinding();
            // The pipe name is parsed as a URI here, so a malformed value throws before any call
            // is made.
            var endpointAddress = new EndpointAddress(_pipeName);
            var current = _factory;
            var channel = _channel as ICommunicationObject;
            // Reuse needs the same address, an opened factory, and a channel in the Created,
            // Opening or Opened state. CommunicationState orders those below Closing, Closed and
            // Faulted, so a closed or faulted channel forces a rebuild.
            if (current != null && current.Endpoint.Address == endpointAddress
                && current.State == CommunicationState.Opened
                && channel != null && channel.State <= CommunicationState.Opened)
            {
                return;
            }
            if (current != null)
            {
                // Abort tears the old factory down at once instead of waiting for a graceful
                // close.
                current.Abort();
            }
            var factory = new ChannelFactory<IWcfHost>(pipeBinding, endpointAddress);
            // Both statics are overwritten, so every other WcfClient, even one with a different
            // pipe name, now uses this channel.
            _channel = factory.CreateChannel();
            _factory = factory;
        }
    }
}
